/*
 * Implements a calculator that stores input as a list of pressed keys, rebuilds the expression
 * text from that list, and evaluates the text with DataTable.Compute to update the result.
 * ProcessKeyPress sends each key to a handler. A handler either vets the key, returning whether to
 * record it, or edits the list itself and returns false. Accepted keys are appended, then the text
 * is regenerated and evaluated in that order, because Calculate reads CalculationText.
 * SetCalculationText replays a string as key presses after clearing. Both text properties raise
 * PropertyChanged only when their value changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using Microsoft.Extensions.Logging;
using BrineVio.Core.Helpers;

namespace BrineVio.Core.Services.Calculator
{
    /// <inheritdoc />
    public class CalculatorEngine : ICalculatorEngine, INotifyPropertyChanged
    {
        private readonly ILogger<CalculatorEngine> _logger;
        /// <summary>
        /// This list is the single source of truth: CalculationText is always regenerated from it
        /// and is never edited directly. A PlusMinus entry sits at the start of a number and
        /// renders as "-".
        /// </summary>
        private readonly List<CalculatorKey> _keysPressed = new List<CalculatorKey>();
        /// <summary>
        /// Used only for its expression evaluator; no columns or rows are added.
        /// </summary>
        private readonly DataTable _dataTable = new DataTable();
        private string _calculationText;
        private string _resultText;

        public CalculatorEngine(ILogger<CalculatorEngine> logger)
        {
            _logger = logger;
            _calculationText = "";
            _resultText = "";
        }

        public string CalculationText
        {
            get => _calculationText;
            private set
            {
                // Assigning an equal string raises no event, so rebuilding identical text causes
                // no UI notification.
                if (Equals(_calculationText, value)) return;
                _calculationText = value;
                RaisePropertyChanged(nameof(CalculationText));
            }
        }
        
        public string ResultText
        {
            get => _resultText;
            private set
            {
                if (Equals(_resultText, value)) return;
                _resultText = value;
                RaisePropertyChanged(nameof(ResultText));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region ICalculatorEngine
        
        /// <summary>
        /// Clear resets everything and records nothing, and digits are always accepted. Other keys
        /// are vetted first. For example, keys 3, +, * end as [3, *] with text "3 *", and the
        /// result keeps its previous value because the expression ends in an operation.
        /// </summary>
        public void ProcessKeyPress(CalculatorKey key)
        {
            _logger.LogDebug("Process key: " + key);
            
            var shouldBeProcessed = true;

            switch (key)
            {
                case CalculatorKey.Clear:
                    Clear();
                    shouldBeProcessed = false;
                    break;
                case CalculatorKey.Zero:
                case CalculatorKey.One:
                case CalculatorKey.Two:
                case CalculatorKey.Three:
                case CalculatorKey.Four:
                case CalculatorKey.Five:
                case CalculatorKey.Six:
                case CalculatorKey.Seven:
                case CalculatorKey.Eight:
                case CalculatorKey.Nine:
                    shouldBeProcessed = true;
                    break;
                case CalculatorKey.Divide:
                case CalculatorKey.Multiply:
                case CalculatorKey.Minus:
                case CalculatorKey.Plus:
                    shouldBeProcessed = OnOperationKeyPressed(key);
                    break;
                case CalculatorKey.Point:
                    shouldBeProcessed = OnPointKeyPressed();
                    break;
                case CalculatorKey.Backspace:
                    shouldBeProcessed = OnBackspaceKeyPressed();
                    break;
                case CalculatorKey.PlusMinus:
                    shouldBeProcessed = OnPlusMinusPressed();
                    break;
                case CalculatorKey.BracketOpen:
                    shouldBeProcessed = OnBracketOpenPressed();
                    break;
                case CalculatorKey.BracketClose:
                    shouldBeProcessed = OnBracketClosePressed();
                    break;
            }

            // Text must be regenerated before Calculate, which evaluates CalculationText rather
            // than the key list.
            if (shouldBeProcessed)
            {
                _keysPressed.Add(key);
                GenerateCalculationText();
                Calculate();
            }
        }

        /// <summary>
        /// Characters with no key mapping, such as spaces, are skipped, so text produced by
        /// GenerateCalculationText can be fed back in. Each character passes the same checks as a
        /// key press, so "5.." ends as "5." because the second point is refused.
        /// </summary>
        public void SetCalculationText(string text)
        {
            _logger.LogDebug("Parsing calculation text: " + text);
            Clear();

            if (string.IsNullOrEmpty(text)) return;

            for (int j = 0; j < text.Length; j++)
            {
                if (CalculatorKeyExtensions.TryGetCalculationKey(text[j], j, out var calculatorKey))
                {
                    ProcessKeyPress(calculatorKey);
                }
            }
        }

        public void Clear()
        {
            _logger.LogDebug("Clear");
            _keysPressed.Clear();
            CalculationText = "";
            ResultText = "";
        }
        
        #endregion
        
        #region Internal logic
        
        private bool OnOperationKeyPressed(CalculatorKey key)
        {
            // An operation cannot start the input and cannot follow a bare sign. An operation that
            // directly follows another replaces it instead of stacking.
            if (_keysPressed.Count == 0) return false;
            if (IsLastKeyPressedPlusMinus()) return false;
            if (IsLastKeyPressedOperation())
            {
                RemoveLastKeyPressed();
            }
            return true;
        }

        private bool IsLastKeyPressedOperation()
        {
            return _keysPressed.Count > 0 && _keysPressed[_keysPressed.Count - 1].IsOperationKey();
        }

        private bool IsLastKeyPressedBracket()
        {
            return _keysPressed.Count > 0 && _keysPressed[_keysPressed.Count - 1].IsBracketKey();
        }

        private bool IsLastKeyPressedPlusMinus()
        {
            return _keysPressed.Count > 0 && _keysPressed[_keysPressed.Count - 1] == CalculatorKey.PlusMinus;
        }

        private void RemoveLastKeyPressed()
        {
            _keysPressed.RemoveAt(_keysPressed.Count - 1);
        }

        /// <summary>
        /// Empty input shows "0". When the input ends in an operation or a bare sign the expression
        /// is incomplete, so the previous result stays. Compute may return decimal, double or int
        /// depending on the literals, and each type is formatted by its own ToHumanizedString.
        /// </summary>
        private bool Calculate()
        {
            if (_keysPressed.Count == 0)
            {
                ResultText = "0";
                return false;
            }

            if (IsLastKeyPressedOperation() || IsLastKeyPressedPlusMinus())
            {
                return false;
            }

            try
            {
                var computedResult = _dataTable.Compute(CalculationText, null);
                if (computedResult is decimal computedResultDecimal)
                {
                    ResultText = computedResultDecimal.ToHumanizedString();
                }
                else if (computedResult is double computedResultDouble)
                {
                    ResultText = computedResultDouble.ToHumanizedString();
                }
                else if (computedResult is int computedResultInt)
                {
                    ResultText = computedResultInt.ToHumanizedString();
                }
                else
                {
                    // Any other result type keeps the current result, or shows "0" when there is
                    // none yet.
                    ResultText = string.IsNullOrEmpty(ResultText) ? "0" : ResultText;
                }
            }
            catch (SyntaxErrorException e)
            {
                // A failed evaluation leaves ResultText untouched, so the last good result stays
                // visible while typing continues.
                _logger.LogWarning(e, "Calculation failed");
                // Expression is not complete yet, so just skip update till it's okay
            }
            catch (ArithmeticException e)
            {
                _logger.LogWarning(e, "Calculation failed");
                // Most probably division by zero
                // Expression is not complete yet, so just skip update till it's okay
            }
            catch (EvaluateException e)
            {
                _logger.LogWarning(e, "Calculation failed");
                // Expression is not complete yet, so just skip update till it's okay
            }

            return false;
        }

        /// <summary>
        /// Removes the last key and rebuilds the text and the result here. It returns false so the
        /// Backspace key itself is not recorded.
        /// </summary>
        private bool OnBackspaceKeyPressed()
        {
            // On an empty list nothing is rebuilt, so the text and result stay as they are.
            if (_keysPressed.Count > 0)
            {
                RemoveLastKeyPressed();
                GenerateCalculationText();
                Calculate();
            }
                
            return false;
        }
        
        private bool OnBracketOpenPressed()
        {
            // An opening bracket is refused only directly after a bare sign; the other checks are
            // left to evaluation, which keeps the previous result until the text becomes valid.
            if (IsLastKeyPressedPlusMinus()) return false;
            return true;
        }
        
        private bool OnBracketClosePressed()
        {
            // A closing bracket needs something before it and cannot follow an operation. Bracket
            // balance is not counted here, so unbalanced text fails in Compute and the result
            // stays.
            if (_keysPressed.Count == 0) return false;
            if (IsLastKeyPressedOperation()) return false;
            return true;
        }

        private bool OnPointKeyPressed()
        {
            // With no number in progress, a zero is inserted first and ProcessKeyPress then
            // appends the point, so "3 +" followed by a point becomes "3 + 0.".
            if (_keysPressed.Count == 0 || IsLastKeyPressedOperation() || IsLastKeyPressedBracket()) 
            {
                _keysPressed.Add(CalculatorKey.Zero);
                return true;
            }
            
            if (PointAlreadyPressedForCurrentNumber()) return false;
            return true;
        }
        
        private bool PointAlreadyPressedForCurrentNumber()
        {
            // Only an operation ends the scan. A point found before reaching one belongs to the
            // number currently being typed.
            for (int i = _keysPressed.Count - 1; i >= 0; i--)
            {
                var key = _keysPressed[i];
                if (key == CalculatorKey.Point) return true;
                if (key.IsOperationKey()) return false;
            }
            return false;
        }

        /// <summary>
        /// Operations and brackets are padded with spaces, while digits, points and signs are
        /// joined. The trailing-space check avoids double spaces, so [BracketOpen, 2, BracketClose,
        /// Multiply, 3] gives "( 2 ) * 3" and [PlusMinus, 1, Plus, 2] gives "-1 + 2". TrimEnd drops
        /// the space after a final operator.
        /// </summary>
        private void GenerateCalculationText()
        {
            var calculation = new StringBuilder();
            foreach (var key in _keysPressed)
            {
                if (key.IsOperationKey() || key.IsBracketKey())
                {
                    if (calculation.Length > 0 && calculation[calculation.Length - 1] != ' ')
                    {
                        calculation.Append(' ');
                    }

                    calculation.Append(key.GetText());
                    calculation.Append(' ');
                }
                else
                {
                    calculation.Append(key.GetText());
                }
            }

            CalculationText = calculation.ToString().TrimEnd();
        }
        
        /// <summary>
        /// On empty input the sign is recorded as the first key. It is refused after a closing
        /// bracket, and pressed right after another sign it removes that sign. After a digit, it
        /// toggles a sign at the start of the current number: [1, Plus, 2] becomes [1, Plus,
        /// PlusMinus, 2], shown as "1 + -2", and pressing again removes it. After any other key the
        /// sign is appended.
        /// </summary>
        private bool OnPlusMinusPressed()
        {
            if (_keysPressed.Count == 0) return true;
            var lastKey = _keysPressed[_keysPressed.Count - 1];
            if (lastKey == CalculatorKey.BracketClose) return false; //do not support plusminus for expressions in brackets
            if (lastKey == CalculatorKey.PlusMinus)
            {
                RemoveLastKeyPressed();
                GenerateCalculationText();
                return false;
            }
            if (lastKey.IsNumber())
            {
                var startOfCurrentNumber = FindStartOfCurrentNumber();
                if (_keysPressed[startOfCurrentNumber] == CalculatorKey.PlusMinus)
                {
                    _keysPressed.RemoveAt(startOfCurrentNumber);
                }
                else
                {
                    _keysPressed.Insert(startOfCurrentNumber, CalculatorKey.PlusMinus);
                }
                GenerateCalculationText();
                Calculate();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Walks through calculations from end and returns index to list of pressed keys.
        /// </summary>
        private int FindStartOfCurrentNumber()
        {
            // Only operation keys count as boundaries, not brackets. When no operation is found,
            // the number is taken to start at index 0.
            for (int i = _keysPressed.Count - 1; i >= 0; i--)
            {
                if (_keysPressed[i].IsOperationKey())
                {
                    return i + 1;
                }
            }

            return 0;
        }

        #endregion
    }
}
