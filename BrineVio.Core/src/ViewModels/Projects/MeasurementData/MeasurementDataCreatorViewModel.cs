/*
 * Holds the draft fields for a new measurement record (text, formula, quantity and date) until a
 * command supplied by the caller turns them into a record. Quantity and formula are linked. Typing
 * a quantity blanks the formula, while setting a formula evaluates it and fills the quantity; a
 * formula can be set through TrySetNewFormula or through the formula editor page. The editor path
 * also runs CreateNewCommand as soon as a formula comes back. The speech page fills only the text.
 * Both navigation commands are disabled while the base class reports busy, and neither runs
 * concurrently with itself.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using BrineVio.Core.Adapters;
using BrineVio.Core.Helpers;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Models.Base;
using BrineVio.Core.Models.Projects.MeasurementData;
using BrineVio.Core.Services.Calculator;
using BrineVio.Core.ViewModels.Formula;
using BrineVio.Core.ViewModels.Speech;
using Xamarin.Forms;

namespace BrineVio.Core.ViewModels.Projects.MeasurementData
{
    public class MeasurementDataCreatorViewModel : ViewModelBase
    {
        /// <summary>
        /// TrySetNewFormula uses this to evaluate formulas: it passes the text in through
        /// SetCalculationText and reads the answer back from ResultText.
        /// </summary>
        private readonly ICalculatorEngine _calculatorEngine;

        private string _newText;
        public string _newFormula;
        private string _newQuantityStr;
        public DateTime _newDate;
        private bool _isInDirectEditMode;

        public MeasurementDataCreatorMode Mode { get; set; }

        public bool AutomaticNewRecord { get; }

        public string NewText
        {
            get => _newText;
            set
            {
                if (_newText != value)
                {
                    this.SetProperty(ref _newText, value);
                }
            }
        }

        public string NewFormula
        {
            get => _newFormula;
            private set
            {
                if (_newFormula != value)
                {
                    SetProperty(ref _newFormula, value);
                    RaisePropertyChanged(() => this.NewFormulaDisplayed);
                }
            }
        }

        /// <summary>
        /// Falls back to the localized no-formula label when NewFormula is null or empty, so the
        /// view shows a label instead of a blank.
        /// </summary>
        public string NewFormulaDisplayed
        {
            get
            {
                if (!string.IsNullOrEmpty(this.NewFormula))
                {
                    return this.NewFormula;
                }

                return this.Resources["MeasurementDataPageLabelNoFormula"];
            }
        }

        /// <summary>
        /// Returns true without evaluating when the formula equals the current one. Otherwise the
        /// engine evaluates it. If ResultText parses as a decimal, the formula and its humanized
        /// result are stored. If it does not parse, nothing changes and the method returns false.
        /// </summary>
        public bool TrySetNewFormula(string formula)
        {
            if (formula == this.NewFormula)
            {
                return true;
            }

            _calculatorEngine.SetCalculationText(formula);

            if (DecimalExtensions.TryParse(_calculatorEngine.ResultText, out var result))
            {
                // The fields are written directly because NewQuantityStr's setter would blank the
                // formula that was just stored. The three notifications are then raised by hand.
                _newFormula = formula;
                _newQuantityStr = result.ToHumanizedString();

                RaisePropertiesChanged(() => this.NewFormula, () => this.NewFormulaDisplayed, () => this.NewQuantityStr);

                return true;
            }

            return false;
        }

        public string NewQuantityStr
        {
            get => _newQuantityStr;
            set
            {
                if (_newQuantityStr != value)
                {
                    SetProperty(ref _newQuantityStr, value);
                    // A hand-typed quantity no longer matches any formula, so the formula is
                    // cleared; NewFormula's setter also refreshes NewFormulaDisplayed.
                    this.NewFormula = string.Empty;
                }
            }
        }

        public DateTime NewDate
        {
            get => _newDate;
            set => SetProperty(ref _newDate, value);
        }

        public bool IsInDirectEditMode
        {
            get => _isInDirectEditMode;
            set => SetProperty(ref _isInDirectEditMode, value);
        }

public ICommand CreateNewCommand { get; }

private MvxAsyncCommand _editNewFormulaCommand;
/// <summary>
/// Created lazily on first read and disabled while IsBusy. With allowConcurrentExecutions false, a
/// second tap cannot start another editor navigation while one is still running.
/// </summary>
public MvxAsyncCommand EditNewFormulaCommand => _editNewFormulaCommand
    ?? (_editNewFormulaCommand = new MvxAsyncCommand(
        async () => await EditNewFormulaInItemAsync(),
        () => !this.IsBusy,
        allowConcurrentExecutions: false));

private MvxAsyncCommand _recordSpeechCommand;
public MvxAsyncCommand RecordSpeechCommand => _recordSpeechCommand
    ?? (_recordSpeechCommand = new MvxAsyncCommand(
        async () => await RecordSpeechForItemAsync(),
        () => !this.IsBusy,
        allowConcurrentExecutions: false));

        public MeasurementDataCreatorViewModel(
           ILocaleAdapter localeAdapter,
           ISettingsAdapter settingsAdapter,
           IExtendedUserDialogs dialogs,
           ICalculatorEngine calculatorEngine,
           IMvxNavigationService navigationService,
           ILoggerFactory loggerFactory,
           ICommand createNewCommand,
           MeasurementDataCreatorMode mode)
           : base(localeAdapter, dialogs, navigationService, loggerFactory)
        {
            _calculatorEngine = calculatorEngine ?? throw new ArgumentNullException(nameof(calculatorEngine));

            // Read once at construction, so a later change to the setting does not reach this
            // instance.
            this.AutomaticNewRecord = settingsAdapter.AutomaticNewRecord;

            this.CreateNewCommand = createNewCommand;

            // Keeps only today's date part, with the time at midnight.
            _newDate = DateTime.Now.Date;

            Mode = mode;
        }

        /// <summary>
        /// Clearing the quantity also clears the formula through NewQuantityStr's setter, but only
        /// when the quantity was not already empty.
        /// </summary>
        public void Clear()
        {
            this.NewText = string.Empty;
            this.NewQuantityStr = string.Empty;
            this.NewDate = DateTime.Now.Date;
        }

        private async Task EditNewFormulaInItemAsync()
        {
            // The editor receives the current formula wrapped in RefWrapper. A null result or an
            // empty formula leaves the draft as it was.
            var editResult = await this.NavigationService.Navigate<FormulaEditorViewModel, RefWrapper<string>, FormulaEditorViewModel.Result>(new RefWrapper<string>(NewFormula));
            if (editResult == null || string.IsNullOrEmpty(editResult.Formula))
            {
                return;
            }
            // Stored directly, as in TrySetNewFormula, so the quantity setter does not wipe the
            // formula. The editor's own Value is used instead of evaluating the formula again
            // here.
            _newFormula = editResult.Formula;
            _newQuantityStr = editResult.Value.ToHumanizedString();

            RaisePropertiesChanged(() => this.NewFormula, () => this.NewFormulaDisplayed, () => this.NewQuantityStr);

            // A completed edit immediately triggers record creation, with a null parameter.
            this.CreateNewCommand.Execute(null);
        }

        private async Task RecordSpeechForItemAsync()
        {
            // A null or empty transcript leaves the existing text untouched.
            var result = await this.NavigateAsync<SpeechToTextViewModel, string>();
            if (!string.IsNullOrEmpty(result))
            {
                this.NewText = result;
            }
        }
    }
}
