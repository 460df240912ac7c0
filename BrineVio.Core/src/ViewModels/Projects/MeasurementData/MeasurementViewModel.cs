/*
 * Hosts a two-tab measurement page: tab 0 shows measurement data and tab 1 shows pictures, each
 * handled by a child view model made in the constructor. Prepare passes the input to both
 * children, or only to the pictures child when there is no DataModel, and sets the title. On first
 * appearance it marks the children busy and, after a short delay, runs their initial refresh on
 * the main thread. Child PropertyChanged events are relayed so that IsBusy, CloseButtonTitle,
 * CurrentSum and Title follow the children. Closing saves whichever child reports changes and
 * returns whether anything changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Microsoft.Extensions.Logging;
using Seldenor.FormsKit;
using BrineVio.Core.Adapters;
using BrineVio.Core.Helpers;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Models.Base;
using Xamarin.Forms;

namespace BrineVio.Core.ViewModels.Projects.MeasurementData
{
    public class MeasurementViewModel : ViewModelBase<MeasurementViewModel.InData, ValueWrapper<bool>>
    {
        /// <summary>
        /// Carries either a full DataModel, with DataNr taken from its Nr, or just a number with an
        /// optional suggested title. With a DataModel, SuggestedTitle stays null.
        /// </summary>
        public class InData
        {
            public ProjectDataTableModel DataModel { get; }

            public string DataNr { get; }

            public string SuggestedTitle { get; }

            /// <summary>
            /// DataNr is copied from dataModel.Nr and is not checked for null here.
            /// </summary>
            public InData(ProjectDataTableModel dataModel)
            {
                DataModel = dataModel ?? throw new ArgumentNullException(nameof(dataModel));
                DataNr = dataModel.Nr;
            }

            /// <summary>
            /// suggestedTitle may be null, in which case HasSuggestedTitle is false.
            /// </summary>
            public InData(string dataNr, string suggestedTitle)
            {
                DataModel = null;
                SuggestedTitle = suggestedTitle;
                DataNr = dataNr ?? throw new ArgumentNullException(nameof(dataNr));
            }
        }

        #region Members

        private readonly IDeviceInfoAdapter _deviceInfoAdapter;
        private readonly MeasurementDataViewModel _measurementDataViewModel;
        private readonly MeasurementPicturesViewModel _measurementPicturesViewModel;
        private readonly ISettingsAdapter _settingsAdapter;

        /// <summary>
        /// True until the first ViewAppeared, so the initial refresh runs once per instance.
        /// </summary>
        private bool _isFirstAppearing;

        private InData _inData;
        /// <summary>
        /// 0 selects the data tab and 1 the pictures tab. RefreshCurrent and the mode properties
        /// use these values.
        /// </summary>
        private int _selectedTabIndex;
        private string _title;
        public ICommand _closeCommand;
        private ICommand _refreshCommand;

        #endregion

        #region Properties

        public bool HasInDataModel => _inData?.DataModel != null;

        public bool HasSuggestedTitle => _inData?.SuggestedTitle != null;
        
        public IDeviceInfoAdapter DeviceInfoAdapter => _deviceInfoAdapter;

        public MeasurementDataViewModel MeasurementDataViewModel => _measurementDataViewModel;

        public MeasurementPicturesViewModel MeasurementPicturesViewModel => _measurementPicturesViewModel;

        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set
            {
                // Only an actual change notifies the mode properties, since both are derived from
                // the index.
                if (SetProperty(ref _selectedTabIndex, value))
                {
                    RaisePropertiesChanged(new []{
                        nameof(IsInAusmassMode),
                        nameof(IsInPicturesMode)
                    });
                }
            }
        }

        public bool IsInAusmassMode => SelectedTabIndex == 0;

        public bool IsInPicturesMode => SelectedTabIndex == 1;

        /// <summary>
        /// Busy while either child is busy. The handlers below re-raise IsBusy when a child's value
        /// changes.
        /// </summary>
        public override bool IsBusy => MeasurementDataViewModel.IsBusy || MeasurementPicturesViewModel.IsBusy;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public ICommand CloseCommand => _closeCommand ?? (_closeCommand = new MvxAsyncCommand(async () => await SaveAndCloseAsync()));

        public ICommand RefreshCommand => _refreshCommand ?? (_refreshCommand = new MvxCommand(RefreshCurrent));
        
        /// <summary>
        /// True when either child has unsaved changes. It drives CloseButtonTitle and decides
        /// whether closing saves.
        /// </summary>
        private bool DataChanged => MeasurementDataViewModel.AzureModelChanged || MeasurementPicturesViewModel.PicturesChanged;

        public string CloseButtonTitle => DataChanged
            ? Resources["MeasurementDataPageButtonSave"]
            : Resources["MeasurementDataPageButtonClose"];

        public string SuggestedTitle => _inData?.SuggestedTitle;

        #region Angebot

        #region MEASUREMENT DATA

        public string HPos => _inData?.DataModel?.HPos;

        public string UPos => _inData?.DataModel?.UPos;

        public string Text => _inData?.DataModel?.Text;

        public string EinH => _inData?.DataModel?.EinH;

        public decimal? Soll => _inData?.DataModel?.Soll;

        public decimal CurrentSum
        {
            get => MeasurementDataViewModel.CurrentSum;
        }

        #endregion

        /// <summary>
        /// Set in Prepare only when a DataModel exists, otherwise it stays null. It holds the
        /// non-empty Gliederung1 to 4 in order, so "A", null, "", "B" gives ["A", "B"].
        /// </summary>
        public IEnumerable<string> Gliederungs { get; private set; }

        #endregion

        #endregion

        public MeasurementViewModel(ILocaleAdapter localeAdapter,
                                    IExtendedUserDialogs dialogs,
                                    IMvxNavigationService navigationService,
                                    IMvxViewModelLoader viewModelLoader,
                                    ILoggerFactory loggerFactory,
                                    IDeviceInfoAdapter deviceInfoAdapter,
                                    ISettingsAdapter settingsAdapter) : base(localeAdapter, dialogs, navigationService, loggerFactory)
        {
            _deviceInfoAdapter = deviceInfoAdapter;
            _settingsAdapter = settingsAdapter;
            _isFirstAppearing = true;
            // Both children are loaded without parameters. Their Prepare is called from this
            // class's Prepare, and their change events are subscribed right below.
            _measurementDataViewModel = (MeasurementDataViewModel)viewModelLoader.LoadViewModel(new MvxViewModelRequest<MeasurementDataViewModel>(), default, default);
            _measurementPicturesViewModel = (MeasurementPicturesViewModel)viewModelLoader.LoadViewModel(new MvxViewModelRequest<MeasurementPicturesViewModel>(), default, default);

            MeasurementDataViewModel.PropertyChanged += Handle_MeasurementDataViewModel_PropertyChanged;
            MeasurementPicturesViewModel.PropertyChanged += Handle_MeasurementPictureViewModel_PropertyChanged;
        }

        public override void Prepare(InData parameter)
        {
            _inData = parameter ?? throw new ArgumentNullException(nameof(parameter));

            // With a DataModel, the data child gets the model and the pictures child gets its Id
            // and number. Without one, only the pictures child is prepared, by number alone.
            if (HasInDataModel)
            {
                MeasurementDataViewModel.Prepare(_inData.DataModel);
                MeasurementPicturesViewModel.Prepare(new MeasurementPicturesViewModel.InData(_inData.DataModel.Id, _inData.DataNr));

                Gliederungs = new[] { _inData.DataModel.Gliederung1, _inData.DataModel.Gliederung2, _inData.DataModel.Gliederung3, _inData.DataModel.Gliederung4 }.Where(g => !string.IsNullOrEmpty(g)).ToArray();
            }
            else
            {
                MeasurementPicturesViewModel.Prepare(new MeasurementPicturesViewModel.InData(_inData.DataNr));
            }

            // Runs after the children are prepared, because GenerateTitle reads the data child's
            // CurrentSum.
            UpdateTitle();
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            if (_isFirstAppearing)
            {
                _isFirstAppearing = false;

                if (HasInDataModel)
                {
                    // Children are marked busy at once so IsBusy is already true before the
                    // delayed refresh starts. The data child is marked only when it was prepared.
                    MeasurementDataViewModel.IsBusy = true;
                }

                MeasurementPicturesViewModel.IsBusy = true;

                // The delay runs off the main thread. The refresh itself is posted back to the
                // main thread because it changes collections bound to the view.
                Task.Run(async () =>
                {
                    // Ensure FFImageCarousel does not crash when it receives a nil collection - this is a bug in Carousel
                    await Task.Delay(TimeSpan.FromMilliseconds(250));

                    Device.BeginInvokeOnMainThread(() => DoInitialRefreshAsync().DiscardTask());
                });
            }
        }

        /// <summary>
        /// On a tablet Title is not rebuilt; only a change notification is raised for its current
        /// value. On other devices it is regenerated.
        /// </summary>
        private void UpdateTitle()
        {
            if (this.IsTablet())
            {
                RaisePropertyChanged(nameof(Title));
            }
            else
            {
                Title = GenerateTitle();
            }
        }

        /// <summary>
        /// Order of precedence: the suggested title, then the generic page title when there is no
        /// model, then a title built from the model's fields.
        /// </summary>
        private string GenerateTitle()
        {
            if (HasSuggestedTitle)
            {
                return _inData.SuggestedTitle;
            }

            if (!HasInDataModel)
            {
                return Resources["MeasurementDataPageTitle"];
            }

            var sb = new StringBuilder();

            // Join adds spaces even for null parts, so all-null fields give "  ", which the
            // whitespace check rejects.
            var positionText = string.Join(" ", _inData.DataModel.HPos, _inData.DataModel.UPos, _inData.DataModel.Text);
            if (!string.IsNullOrWhiteSpace(positionText))
            {
                sb.Append(positionText);
            }

            // EinH is appended after two tabs even when the position text was skipped.
            if (_inData.DataModel.EinH != null)
            {
                sb.Append("\t\t");
                sb.Append(_inData.DataModel.EinH);
            }

            // The three figures are Soll, the current sum and their difference. For example, Soll
            // 10 and CurrentSum 7.5 give 10, 7.5 and 2.5, each formatted through
            // ToHumanizedString.
            if (_inData.DataModel.Soll.HasValue)
            {
                sb.Append(" | ");
                var currentSum = MeasurementDataViewModel.CurrentSum;

                sb.Append($"{Resources["MeasurementDataPageLabelSoll"]}: ");
                sb.Append(_inData.DataModel.Soll.Value.ToHumanizedString());

                sb.Append(" | ");
                sb.Append($"{Resources["MeasurementDataPageLabelIst"]}: ");
                sb.Append(currentSum.ToHumanizedString());

                sb.Append(" | ");
                sb.Append($"{Resources["MeasurementDataPageLabelDiff"]}: ");
                sb.Append((_inData.DataModel.Soll.Value - currentSum)
                          .ToHumanizedString());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Executes the refresh command of the visible tab's child. Index values other than 0 and 1
        /// do nothing.
        /// </summary>
        private void RefreshCurrent()
        {
            // If no "positionsnummer" is available, we can only display images
            if (!HasInDataModel)
            {
                MeasurementPicturesViewModel.RefreshCommand.Execute(null);
                return;
            }

            switch (SelectedTabIndex)
            {
                case 0:
                    MeasurementDataViewModel.RefreshCommand.Execute(null);
                    break;
                case 1:
                    MeasurementPicturesViewModel.RefreshCommand.Execute(null);
                    break;
            }
        }

        private Task DoInitialRefreshAsync()
        {
            // Whether the initial refresh syncs first comes from the SyncMeasurementsAutomatically
            // setting.
            var doPreSync = _settingsAdapter.SyncMeasurementsAutomatically;

            if (!HasInDataModel)
            {
                return MeasurementPicturesViewModel.RefreshAsync(doPreSync);
            }

            // Both children refresh at the same time. Pictures are synced only by the picture view
            // model; the data refresh syncs only the measurement and project data tables.
            return Task.WhenAll(MeasurementDataViewModel.RefreshAsync(doPreSync),
                                MeasurementPicturesViewModel.RefreshAsync(doPreSync));
        }

        /// <summary>
        /// Pictures are saved before data, each only when its own flag is set. DataChanged is read
        /// again for the close result, and the pictures child's SaveChangesAsync does not clear
        /// PicturesChanged, so pending picture changes still return true.
        /// </summary>
        private async Task SaveAndCloseAsync()
        {
            if (DataChanged)
            {
                Dialogs.ShowLoading(Resources["MeasurementDataPageDialogSaving"]);
                try
                {
                    if (MeasurementPicturesViewModel.PicturesChanged)
                    {
                        await MeasurementPicturesViewModel.SaveChangesAsync();
                    }

                    if (MeasurementDataViewModel.AzureModelChanged)
                    {
                        await MeasurementDataViewModel.SaveChangesAsync(true);
                    }
                }
                finally
                {
                    // Hidden on every path, so a failed save leaves the page usable.
                    Dialogs.HideLoading();
                }
            }

            await CloseAsync(new ValueWrapper<bool>(DataChanged));
        }

        /// <summary>
        /// nameof(IsBusy) is "IsBusy", the same name the child raises. AzureModelChanged updates
        /// the button text and the title. CurrentSum also updates the title, because the title
        /// shows the Ist and Diff figures.
        /// </summary>
        private void Handle_MeasurementDataViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IsBusy):
                    RaisePropertyChanged(nameof(IsBusy));
                    break;
                case nameof(MeasurementDataViewModel.AzureModelChanged):
                    RaisePropertyChanged(nameof(CloseButtonTitle));
                    UpdateTitle();
                    break;
                case nameof(MeasurementDataViewModel.CurrentSum):
                    RaisePropertiesChanged(new []{
                        nameof(CurrentSum),
                    });
                    UpdateTitle();
                    break;
            }
        }

        /// <summary>
        /// The pictures child never changes the title. Only IsBusy and the close button text follow
        /// it.
        /// </summary>
        private void Handle_MeasurementPictureViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IsBusy):
                    RaisePropertyChanged(nameof(IsBusy));
                    break;
                case nameof(MeasurementPicturesViewModel.PicturesChanged):
                    RaisePropertyChanged(nameof(CloseButtonTitle));
                    break;
            }
        }
    }
}
