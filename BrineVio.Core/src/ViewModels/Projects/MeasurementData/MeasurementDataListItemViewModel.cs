/*
 * Wraps one measurement record for display and inline editing in a list. Values are copied from a
 * ProjectMeasurementDataTableModel or passed in directly, then edited through setters that set
 * WasChanged. Every WasChanged assignment executes the parent's ItemChangedNotifierCommand.
 * Quantity and formula are coupled: a typed quantity clears the formula, while SetFormula and
 * TrySetFormula write both together. Per-row commands come from the IMeasurementDataCommands
 * owner; the constructor that takes no owner produces a read-only row whose commands are null.
 */
using System;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using BrineVio.Core.Adapters;
using BrineVio.Core.Helpers;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Services.Calculator;
using BrineVio.Core.ViewModels.Formula;
using BrineVio.Core.ViewModels.Speech;
using Xamarin.Forms;

namespace BrineVio.Core.ViewModels.Projects.MeasurementData
{
    public class MeasurementDataListItemViewModel : ViewModelBase
    {
        private readonly ICalculatorEngine _calculatorEngine;

        private bool _wasChanged;
        private string _text;
        private DateTime _date;
        private string _quantityStr;
        private string _formula;

        /// <summary>
        /// Owner of the row's commands. It is null only when the row is built by the constructor
        /// that takes no commands, and that disables editing.
        /// </summary>
        private readonly IMeasurementDataCommands _parentCommands;

        private bool _isSelected;
        private bool _isInDirectEditMode;
        public bool _markAsSyncedRequested;

        public IDeviceInfoAdapter DeviceInfoAdapter { get; }

        public IVirtualKeyboardAdapter KeyboardAdapter { get; }

        public ProjectMeasurementDataTableModel Model { get; }

        public bool WasChanged
        {
            get => _wasChanged;
            // Any assignment, even of the same value or of false, executes the parent's change
            // notifier. With no parent, it only sets the flag.
            set
            {
                this.SetProperty(ref _wasChanged, value);

                _parentCommands?.ItemChangedNotifierCommand?.Execute(null);
            }
        }

        public string Text
        {
            get => _text;
            set
            {
                if (_text != value)
                {
                    this.SetProperty(ref _text, value);
                    this.WasChanged = true;
                }
            }
        }

        /// <summary>
        /// Shows one glyph when the stored model is synced or a mark-as-synced request is pending,
        /// and the other glyph otherwise. When there is no Model, only the request counts.
        /// </summary>
        public string SyncStatusText => (this.Model?.Synced ?? false) || this.MarkAsSyncedRequested
            ? "\uF00C"
            : "\uF021";

        public DateTime Date
        {
            get => _date;
            set
            {
                // Compares calendar days only. Moving 10:00 to 15:00 on the same day is ignored
                // and the old time is kept, while a different day stores the full new value.
                if (_date.Date != value.Date)
                {
                    this.SetProperty(ref _date, value);
                    this.WasChanged = true;
                }
            }
        }

        public string QuantityStr
        {
            get => _quantityStr;
            set
            {
                if (_quantityStr != value)
                {
                    this.SetProperty(ref _quantityStr, value);
                    this.WasChanged = true;
                    // The background depends on whether the new text parses, so it is refreshed
                    // here.
                    RaisePropertyChanged(() => QuanitityBackgroundColor);

                    // Clearing goes through the private Formula setter, which sets WasChanged
                    // again and refreshes FormulaDisplayed.
                    this.Formula = string.Empty;
                }
            }
        }

        public string Formula
        {
            get => _formula;
            private set
            {
                if (_formula != value)
                {
                    this.SetProperty(ref _formula, value);
                    this.WasChanged = true;
                    this.RaisePropertyChanged(() => this.FormulaDisplayed);
                }
            }
        }

        /// <summary>
        /// Reads the backing field directly, so it reflects SetFormula writes that bypass the
        /// setter.
        /// </summary>
        public string FormulaNormalized => _formula.ToNormalizedFormula();

        public string FormulaDisplayed
        {
            get
            {
                if (!string.IsNullOrEmpty(this.Formula))
                {
                    return this.Formula;
                }

                return this.Resources["MeasurementDataPageLabelNoFormula"];
            }
        }

        /// <summary>
        /// Writes both backing fields directly so QuantityStr's setter does not clear the formula
        /// it is paired with. It then marks the row changed and raises all four dependent
        /// notifications in one call.
        /// </summary>
        public void SetFormula(string formula, decimal result)
        {
            _quantityStr = result.ToHumanizedString();
            _formula = formula;

            this.WasChanged = true;

            RaisePropertiesChanged(() => this.QuantityStr, () => this.QuanitityBackgroundColor, () => this.Formula, () => this.FormulaDisplayed);
        }

        /// <summary>
        /// An unchanged formula returns true without touching the engine or WasChanged. Otherwise,
        /// a formula whose engine result does not parse as a decimal is rejected with false and the
        /// row stays as it was.
        /// </summary>
        public bool TrySetFormula(string formula)
        {
            if (formula == this.Formula)
            {
                return true;
            }

            _calculatorEngine.SetCalculationText(formula);

            if (DecimalExtensions.TryParse(_calculatorEngine.ResultText, out var result))
            {
                this.SetFormula(formula, result);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Transparent while the quantity text parses through DecimalExtensions.TryParse. Any text
        /// that fails to parse gets the colorNegativeValueBackground color from the application
        /// resources.
        /// </summary>
        public Color QuanitityBackgroundColor =>
            DecimalExtensions.TryParse(_quantityStr, out var value)
             ? Color.Transparent
             : (Color)Application.Current.Resources["colorNegativeValueBackground"];

        public ICommand EditFormulaCommand => _parentCommands?.EditFormulaCommand;

        public ICommand AzureSyncCommand => _parentCommands?.AzureSyncCommand;

        public ICommand MarkAsSyncedCommand => _parentCommands?.MarkAsSyncedCommand;

        public ICommand DeleteCommand => _parentCommands?.DeleteCommand;

        public ICommand RecordSpeechCommand => _parentCommands?.RecordSpeechCommand;

        /// <summary>
        /// True whenever a parent supplies commands; rows from the second constructor report false.
        /// </summary>
        public bool IsEditable => _parentCommands != null;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // The early return avoids a redundant BackgroundColor notification when the
                // selection does not change.
                if (_isSelected == value)
                {
                    return;
                }

                this.SetProperty(ref _isSelected, value);
                this.RaisePropertyChanged(() => this.BackgroundColor);
            }
        }

        public Color BackgroundColor => this.IsSelected
            ? (Color)Application.Current.Resources["colorMenuHeader"]
            : Color.Default;

        public bool IsInDirectEditMode
        {
            get => _isInDirectEditMode;
            set => this.SetProperty(ref _isInDirectEditMode, value);
        }

        public bool MarkAsSyncedRequested
        {
            get => _markAsSyncedRequested;
            set
            {
                // SyncStatusText depends on this flag, so it is refreshed on every assignment,
                // even when the value is unchanged.
                this.SetProperty(ref _markAsSyncedRequested, value);

                this.RaisePropertyChanged(() => this.SyncStatusText);
            }
        }

        /// <summary>
        /// Backing fields are filled directly rather than through the setters. A freshly loaded row
        /// therefore starts with WasChanged false and does not notify the parent.
        /// </summary>
        public MeasurementDataListItemViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IVirtualKeyboardAdapter keyboardAdapter,
            ICalculatorEngine calculatorEngine,
            ProjectMeasurementDataTableModel model,
            IMeasurementDataCommands parentCommands)
            : base(localeAdapter)
        {
            this.DeviceInfoAdapter = deviceInfoAdapter ?? throw new ArgumentNullException(nameof(deviceInfoAdapter));
            this.KeyboardAdapter = keyboardAdapter ?? throw new ArgumentNullException(nameof(keyboardAdapter));
            _calculatorEngine = calculatorEngine ?? throw new ArgumentNullException(nameof(calculatorEngine));

            this.Model = model ?? throw new ArgumentNullException(nameof(model));

            _parentCommands = parentCommands ?? throw new ArgumentNullException(nameof(parentCommands));

            _text = this.Model.Text;
            _quantityStr = this.Model.Menge.ToHumanizedString();
            _formula = this.Model.Formel;
            _date = this.Model.SavedDate;
        }

        /// <summary>
        /// Builds a row without parent commands: the command properties return null, IsEditable is
        /// false, and WasChanged only sets its flag.
        /// </summary>
        public MeasurementDataListItemViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            ProjectMeasurementDataTableModel model,
            IVirtualKeyboardAdapter keyboardAdapter,
            ICalculatorEngine calculatorEngine)
           : base(localeAdapter)

        {
            this.DeviceInfoAdapter = deviceInfoAdapter ?? throw new ArgumentNullException(nameof(IDeviceInfoAdapter));
            this.KeyboardAdapter = keyboardAdapter ?? throw new ArgumentNullException(nameof(keyboardAdapter));
            _calculatorEngine = calculatorEngine ?? throw new ArgumentNullException(nameof(calculatorEngine));

            this.Model = model ?? throw new ArgumentNullException(nameof(model));


            _text = this.Model.Text;
            _quantityStr = this.Model.Menge.ToHumanizedString();
            _formula = this.Model.Formel;
            _date = this.Model.SavedDate;
        }

        /// <summary>
        /// Builds a row from raw values without a model. Model stays null, so SyncStatusText relies
        /// only on MarkAsSyncedRequested.
        /// </summary>
        public MeasurementDataListItemViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IVirtualKeyboardAdapter keyboardAdapter,
            ICalculatorEngine calculatorEngine,
            string text,
            string formula,
            decimal quantity,
            DateTime date,
            IMeasurementDataCommands parentCommands)
            : base(localeAdapter)
        {
            this.DeviceInfoAdapter = deviceInfoAdapter ?? throw new ArgumentNullException(nameof(IDeviceInfoAdapter));
            this.KeyboardAdapter = keyboardAdapter ?? throw new ArgumentNullException(nameof(keyboardAdapter));
            _calculatorEngine = calculatorEngine ?? throw new ArgumentNullException(nameof(calculatorEngine));

            _parentCommands = parentCommands ?? throw new ArgumentNullException(nameof(parentCommands));

            _text = text;
            // The formula must be non-null here, unlike the model-based constructors, which take
            // whatever the model holds.
            _formula = formula ?? throw new ArgumentNullException(nameof(formula));
            _quantityStr = quantity.ToHumanizedString();
            _date = date;

            // Assigned last, after _parentCommands is set, so the new row is flagged as changed
            // and the parent's change notifier runs during construction.
            this.WasChanged = true;
        }
    }
}
