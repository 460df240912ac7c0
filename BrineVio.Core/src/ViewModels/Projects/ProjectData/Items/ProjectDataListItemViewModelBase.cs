using System;
using System.Windows.Input;
using BrineVio.Core.Helpers;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Models.PDF.Cells;
using BrineVio.Core.ViewModels.Projects.MeasurementData;
using BrineVio.Core.Adapters;

namespace BrineVio.Core.ViewModels.Projects.ProjectData.Items
{
    /// <summary>
    /// Base view model for one row of the project data list. It holds the display values (Hpos,
    /// Upos, MainText, AdditionalText, ME and three nullable decimals, each with a formatted string
    /// form), the edit, image and selection flags, and a fixed section number. It exposes the
    /// parent's edit and add commands and implements IFilterable with a text match and a PDF row.
    /// Subclasses supply Model and MeasurementData and fill in the display properties themselves.
    /// </summary>
    public abstract class ProjectDataListItemViewModelBase : ViewModelBase, IFilterable
    {
        #region Fields

        /// <summary>
        /// Read on every access to the command properties, so the commands always come from the
        /// containing list.
        /// </summary>
        private readonly IProjectDataCommands _parentCommands;

        private bool _isPreliminaryRemark;
        private string _hpos;
        private string _upos;
        private string _mainText;
        private string _additionalText;
        private string _me;
        private decimal? _soll;
        private decimal? _ist;
        private decimal? _diff;

        private bool _isEditable;
        private bool _hasImages;

        private bool _isSelected;

        #endregion

        #region Properties

        public abstract ProjectDataTableModel Model { get; }
        public abstract MeasurementViewModel.InData MeasurementData { get; }

        #endregion

        #region Constructors

        protected ProjectDataListItemViewModelBase(ILocaleAdapter localeAdapter,
                                                   IProjectDataCommands parentCommands,
                                                   int sectionNumber) : base(localeAdapter)
        {
            _parentCommands = parentCommands;
            SectionNumber = sectionNumber;
        }

        #endregion
        
        #region Visual Properties

        public bool IsPreliminaryRemark
        {
            get => _isPreliminaryRemark;
            set => SetProperty(ref _isPreliminaryRemark, value);
        }

        public string Hpos
        {
            get => _hpos;
            set => SetProperty(ref _hpos, value);
        }

        public string Upos
        {
            get => _upos;
            set => SetProperty(ref _upos, value);
        }

        public string MainText
        {
            get => _mainText;
            set => SetProperty(ref _mainText, value);
        }

        public string AdditionalText
        {
            get => _additionalText;
            set => SetProperty(ref _additionalText, value);
        }

        public string ME
        {
            get => _me;
            set => SetProperty(ref _me, value);
        }

        public decimal? Soll
        {
            get => _soll;
            set
            {
                SetProperty(ref _soll, value);
                // SollStr is computed with no setter of its own, so its change is raised here. Ist
                // and Diff follow the same pattern.
                RaisePropertyChanged(() => SollStr);
            }
        }

        public decimal? Ist
        {
            get => _ist;
            set
            {
                SetProperty(ref _ist, value);
                RaisePropertyChanged(() => IstStr);
            }
        }

        public decimal? Diff
        {
            get => _diff;
            set
            {
                SetProperty(ref _diff, value);
                RaisePropertyChanged(() => DiffStr);
            }
        }

        /// <summary>
        /// A null value gives an empty string, while 0 gives a formatted zero. Subclasses rely on
        /// this: non-editable rows keep null and show blank, and editable rows with missing values
        /// get 0.
        /// </summary>
        public string SollStr => Soll?.ToHumanizedString() ?? string.Empty;
        public string IstStr => Ist?.ToHumanizedString() ?? string.Empty;
        public string DiffStr => Diff?.ToHumanizedString() ?? string.Empty;

        public int SectionNumber { get; }

        #endregion

        #region Commands Properties

        /// <summary>
        /// Throws InvalidOperationException when the parent returns no command. AddNewCommand does
        /// the same.
        /// </summary>
        public ICommand EditTapCommand => _parentCommands.EditTapCommand ?? throw new InvalidOperationException($"{nameof(_parentCommands)} field is not initialized in this VM instance");

        public ICommand AddNewCommand => _parentCommands.AddNewCommand ?? throw new InvalidOperationException($"{nameof(_parentCommands)} field is not initialized in this VM instance");

        #endregion

        #region Visibility Properties

        public bool IsEditable
        {
            get => _isEditable;
            set => SetProperty(ref _isEditable, value);
        }
        
        public bool HasImages
        {
            get => _hasImages;
            set => SetProperty(ref _hasImages, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        #endregion

        #region IFilterable Imlementation

        /// <summary>
        /// A non-null AdditionalText is appended to MainText after a space, so "Wall" and "north"
        /// become "Wall north". Of the three numbers, only IstStr goes into the row. Subclasses can
        /// override this to produce a different row type.
        /// </summary>
        public virtual PdfRowProjectDataModelBase PdfCellData => new PdfRowProjectDataModel(Model,
                                                                                            Hpos,
                                                                                            Upos,
                                                                                            AdditionalText == null ? MainText : string.Join(" ", MainText, AdditionalText),
                                                                                            ME,
                                                                                            IstStr);

        public virtual bool SatisfiesTextFilter(string filter)
        {
            // A null or empty filter matches every row.
            if (string.IsNullOrEmpty(filter)) return true;

            // Each check is a case-insensitive substring test, so "abc" matches MainText "xABCy".
            // ME and the numbers are not searched, and the first field that matches ends the
            // check.
            if (Hpos != null && Hpos.Contains(filter, StringComparison.InvariantCultureIgnoreCase)) return true;
            if (Upos != null && Upos.Contains(filter, StringComparison.InvariantCultureIgnoreCase)) return true;
            if (MainText != null && MainText.Contains(filter, StringComparison.InvariantCultureIgnoreCase)) return true;
            if (AdditionalText != null && AdditionalText.Contains(filter, StringComparison.InvariantCultureIgnoreCase)) return true;

            return false;
        }

        #endregion


        /// <summary>
        /// Each property is cleared only when the matching argument is non-null and equal to it.
        /// For example, Hpos "01" with hpos "01" becomes null, Hpos "01" with hpos "02" stays, and
        /// a null argument leaves its property unchanged.
        /// </summary>
        public void DoNotShowPosValues(string hpos, string upos)
        {
            if (hpos != null && Hpos == hpos)
                Hpos = null;

            if (upos != null && Upos == upos)
                Upos = null;
        }
    }
}
