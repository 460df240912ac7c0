/*
 * Calculator-style formula editor that seeds an ICalculatorEngine with the caller's formula,
 * forwards key presses to it, and mirrors its text and parsed result into bindable properties. On
 * save it returns the normalized formula and its numeric value; cancel closes without a result.
 * Every update flows through the engine's PropertyChanged event, so FormulaText and FormulaResult
 * change only when the engine raises it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using MvvmCross.ViewModels;
using Microsoft.Extensions.Logging;
using BrineVio.Core.Adapters;
using BrineVio.Core.Helpers;
using BrineVio.Core.Models;
using BrineVio.Core.Models.Base;
using BrineVio.Core.Services.Calculator;
using MvvmCross.Navigation;
using MvvmCross.Commands;

namespace BrineVio.Core.ViewModels.Formula
{
    public class FormulaEditorViewModel : ViewModelBase<RefWrapper<string>, FormulaEditorViewModel.Result>
    {
        #region Members

        private readonly ICalculatorEngine _calculatorEngine;

        private ICommand _cancelCommand;
        private ICommand _saveCommand;

        public decimal _formulaResult;
        public string _formulaText;
        public ICommand _keyPressCommand;
        #endregion

        #region Properties

        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new MvxCommand(() => CloseAsync()));

        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new MvxCommand(Save));

        public decimal FormulaResult
        {
            get => _formulaResult;
            set => SetProperty(ref _formulaResult, value);
        }

        public string FormulaText
        {
            get => _formulaText;
            set => SetProperty(ref _formulaText, value);
        }

        public ICommand KeyPressCommand => _keyPressCommand ?? (_keyPressCommand = new MvxCommand<string>(OnKeyPressed));

        #endregion

        #region Ctors

        public FormulaEditorViewModel(ILocaleAdapter localeAdapter,
                                      IExtendedUserDialogs dialogs,
                                      IMvxNavigationService navigationService,
                                      ILoggerFactory logProvider,
                                      ICalculatorEngine calculatorEngine)
            : base(localeAdapter, dialogs, navigationService, logProvider)
        {
            _calculatorEngine = calculatorEngine;
            // Subscribed in the constructor; any engine property change refreshes both bound
            // values.
            _calculatorEngine.PropertyChanged += Hanlde_CalculatorEnginePropertyChanged;
        }

        #endregion

        #region Public methods

        public override void Prepare(RefWrapper<string> parameter)
        {
            // The whole RefWrapper is passed to the engine, not just its string.
            _calculatorEngine.SetCalculationText(parameter);
        }

        private void OnKeyPressed(string key)
        {
            // Key names are matched to CalculatorKey without regard to case; a name with no
            // matching member makes Enum.Parse throw ArgumentException.
            var operation = (CalculatorKey)Enum.Parse(typeof(CalculatorKey), key, true);
            _calculatorEngine.ProcessKeyPress(operation);
        }

        #endregion

        #region Event handlers

        private void Hanlde_CalculatorEnginePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            FormulaText = _calculatorEngine.CalculationText;
            // When the engine's result text does not parse, FormulaResult becomes -1.
            var resultParsed = _calculatorEngine.ResultText.TryParse(out var valueParsed);
            FormulaResult = resultParsed ? valueParsed : -1;
        }

        #endregion

        #region Command handlers

        private void Save()
        {
            // Returns the values mirrored at the last engine notification.
            CloseAsync(new Result(FormulaText, FormulaResult));
        }

        #endregion

        #region Classes

        /// <summary>
        /// Immutable value handed back to the caller; the formula is normalized once in the
        /// constructor.
        /// </summary>
        public class Result
        {
            public string Formula { get; }

            public decimal Value { get; }

            public Result(string formula, decimal value)
            {
                Formula = formula.ToNormalizedFormula();
                Value = value;
            }
        }

        #endregion
    }
}
