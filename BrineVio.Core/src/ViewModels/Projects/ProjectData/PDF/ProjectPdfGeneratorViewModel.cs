/*
 * Lets the user set options for a project PDF, then generates it through IPdfGeneratorService.
 * Prepare must receive an InData before Title or GeneratePdfAsync are used, because both read it.
 * The rows come from the view models given in InData. When none were given, the project is loaded
 * by PrjKey and filtered with the supplied filter or a newly created one. The details switch, the
 * optional from and till dates and the images switch go straight to the generator. The view closes
 * with true on success or false on cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using BrineVio.Core.Adapters;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Models.Base;
using BrineVio.Core.Models.PDF.Cells;
using BrineVio.Core.Models.Projects;
using BrineVio.Core.Services.PDF;
using BrineVio.Core.ViewModels.Projects.ProjectData.Items;
using BrineVio.Core.ViewModels.Projects.ProjectData.Services;

namespace BrineVio.Core.ViewModels.Projects.ProjectData.PDF
{
    public class ProjectPdfGeneratorViewModel : ViewModelBase<ProjectPdfGeneratorViewModel.InData, ValueWrapper<bool>>
    {
        #region - Private fields -

        private readonly IProjectDataViewModelService _viewModelService;
        private readonly IProjectDataViewModelFilterService _viewModelFilterService;
        private readonly IPdfGeneratorService _pdfGeneratorService;

        private InData _sourceData;

        private ICommand _cancelCommand;
        private ICommand _generateCommand;
        public bool _detailsRequested;
        private ICommand _checkDisplayDetailsCommand;
        private DateTime? _dateTimeFrom;
        private ICommand _cleanFromCommand;
        private DateTime? _dateTimeTill;
        private ICommand _cleanTillCommand;
        public bool _imagesRequested;
        private ICommand _checkShowImagesCommand;

        #endregion

        #region - Public properties -

        /// <inheritdoc />
        public override bool IsBusy
        {
            get
            {
                return base.IsBusy;
            }
            set
            {
                // Also re-raises IsPeriodPickerEnabled, because the period picker depends on
                // IsBusy.
                base.IsBusy = value;
                RaisePropertyChanged(nameof(IsPeriodPickerEnabled));
            }
        }

        public string Title
        {
            get
            {
                // Throws a NullReferenceException if read before Prepare has stored the source
                // data.
                return _sourceData.Title;
            }
        }

        #region - Commands -

        public ICommand CancelCommand
        {
            get
            {
                // Closing with false tells the caller that no PDF was made.
                return _cancelCommand ?? (_cancelCommand = new MvxCommand(async () => await CloseAsync(new ValueWrapper<bool>(false))));
            }
        }

        public ICommand GenerateCommand
        {
            get
            {
                return _generateCommand ?? (_generateCommand = new MvxAsyncCommand(async () => await GeneratePdfAsync()));
            }
        }

        #endregion

        #region - Details -

        public bool DetailsRequested
        {
            get
            {
                return _detailsRequested;
            }
            set
            {
                SetProperty(ref _detailsRequested, value);
                // IsPeriodPickerEnabled depends on this flag, so its change is announced as well.
                RaisePropertyChanged(nameof(IsPeriodPickerEnabled));

                // Reset the dates
                if (!value)
                {
                    DateTimeTill = null;
                    DateTimeFrom = null;
                }
            }
        }

        public ICommand CheckDisplayDetailsCommand
        {
            get
            {
                return _checkDisplayDetailsCommand ?? (_checkDisplayDetailsCommand = new MvxCommand(() => DetailsRequested = !DetailsRequested));
            }
        }

        public bool IsPeriodPickerEnabled
        {
            get
            {
                // True only while details are requested and no generation is running; it turns
                // false as soon as GeneratePdfAsync sets IsBusy.
                return DetailsRequested && !IsBusy;
            }
        }

        public DateTime? DateTimeFrom
        {
            get
            {
                return _dateTimeFrom;
            }
            set
            {
                SetProperty(ref _dateTimeFrom, value);
            }
        }

        public ICommand CleanFromCommand
        {
            get
            {
                // Clears only the lower date bound and keeps the upper one.
                return _cleanFromCommand ?? (_cleanFromCommand = new MvxCommand(() => DateTimeFrom = null));
            }
        }

        public DateTime? DateTimeTill
        {
            get
            {
                return _dateTimeTill;
            }
            set
            {
                SetProperty(ref _dateTimeTill, value);
            }
        }

        public ICommand CleanTillCommand
        {
            get
            {
                return _cleanTillCommand ?? (_cleanTillCommand = new MvxCommand(() => DateTimeTill = null));
            }
        }

        #endregion

        #region - Images -

        public bool ImagesRequested
        {
            get
            {
                return _imagesRequested;
            }
            set
            {
                SetProperty(ref _imagesRequested, value);
            }
        }

        public ICommand CheckShowImagesCommand
        {
            get
            {
                return _checkShowImagesCommand ?? (_checkShowImagesCommand = new MvxCommand(() => ImagesRequested = !ImagesRequested));
            }
        }

        #endregion

        #endregion

        #region - Constructor -

        public ProjectPdfGeneratorViewModel(ILocaleAdapter localeAdapter, IExtendedUserDialogs dialogs, IMvxNavigationService navigationService, ILoggerFactory loggerFactory,
            IProjectDataViewModelService viewModelService, IProjectDataViewModelFilterService viewModelFilterService, IPdfGeneratorService pdfGeneratorService) : base(localeAdapter, dialogs, navigationService, loggerFactory)
        {
            _viewModelService = viewModelService;
            _viewModelFilterService = viewModelFilterService;
            _pdfGeneratorService = pdfGeneratorService;
        }

        #endregion

        #region - Public methods -

        /// <inheritdoc />
        public override void Prepare(InData parameter)
        {
            if (parameter == null)
                throw new ArgumentNullException(nameof(parameter));

            _sourceData = parameter;
        }

        /// <summary>
        ///     Generates a PDF and closes the view. In case of an error, displays the corresponding dialog.
        /// </summary>
        /// <returns>An awaitable task.</returns>
        public async Task GeneratePdfAsync()
        {
            // The view is marked busy first, which also disables the period picker while the dates
            // are read and passed on.
            IsBusy = true;

            // Loading, filtering and PDF generation run on a thread-pool task, and the task
            // returns a single success flag.
            var pdfResult = await Task.Run(async () =>
            {
                var pdfRows = await GetPdfSourceDataAsync();
                // A null row set ends with false without calling the generator.
                if (pdfRows == null)
                {
                    Log.LogError("Cannot generate a PDF without cells");
                    return false;
                }

                return await _pdfGeneratorService.GenerateProjectPdfAsync(_sourceData.DocumentId, _sourceData.Title, pdfRows, DetailsRequested, DateTimeFrom, DateTimeTill, ImagesRequested);
            });
            if (pdfResult)
            {
                // On success the view closes with true, and IsBusy is not reset.
                await CloseAsync(new ValueWrapper<bool>(true));
            }
            else
            {
                // On failure the view stays open and becomes usable again. An alert appears only
                // when the service reports an Error, whose value is inserted into the localized
                // message.
                IsBusy = false;

                var error = _pdfGeneratorService.Error;
                if (error != null)
                    Dialogs.Alert(string.Format(Resources["ProjectListPageDialogPdfErrorIs"], error), Resources["ProjectListPageDialogPdfError"]);
            }
        }

        private async Task<IEnumerable<PdfRowProjectDataModelBase>> GetPdfSourceDataAsync()
        {
            // Rows passed in InData are used as they are. Their PdfCellData is read only when the
            // generator enumerates the sequence.
            if (_sourceData.ViewModels != null)
            {
                return _sourceData.ViewModels.Select(vm => vm.PdfCellData);
            }

            // Otherwise all of the project's data is loaded by PrjKey. If DataFilter is null, a
            // filter is first created from the loaded data and then applied.
            var viewModels = await _viewModelService.LoadProjectDataAsync(_sourceData.PrjKey, null, true);

            var filter = _sourceData.DataFilter ?? await _viewModelFilterService.CreateDataFilterAsync(viewModels);
            viewModels = await _viewModelFilterService.PerformFilterAsync(viewModels, filter);

            return viewModels.Select(vm => vm.PdfCellData);
        }

        #endregion

        #region - InData class -

        /// <summary>
        /// The two public constructors choose the source. One takes the view models to print and
        /// rejects null. The other takes a filter, which may be null, and leaves ViewModels null so
        /// that GetPdfSourceDataAsync loads the data itself. Both require non-null prjKey,
        /// documentId and title.
        /// </summary>
        public class InData
        {
            public IList<ProjectDataListItemViewModelBase> ViewModels { get; }

            public string PrjKey { get; }
            public string DocumentId { get; }
            public string Title { get; }

            public ProjectDataFilterModel DataFilter { get; }

            private InData(string prjKey, string documentId, string title)
            {
                PrjKey = prjKey ?? throw new ArgumentNullException(nameof(prjKey));
                DocumentId = documentId ?? throw new ArgumentNullException(nameof(documentId));
                Title = title ?? throw new ArgumentNullException(nameof(title));
            }

            public InData(IList<ProjectDataListItemViewModelBase> viewModels, string prjKey, string documentId, string title) : this(prjKey, documentId, title)
            {
                ViewModels = viewModels ?? throw new ArgumentNullException(nameof(viewModels));
            }

            public InData(ProjectDataFilterModel dataFilter, string prjKey, string documentId, string title) : this(prjKey, documentId, title)
            {
                DataFilter = dataFilter;
            }
        }

        #endregion
    }
}
