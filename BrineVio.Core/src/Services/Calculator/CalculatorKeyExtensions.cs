/*
 * Maps calculator keys to and from their expression characters and sorts keys into operations,
 * digits and brackets. The engine uses these helpers to build the text it evaluates and to replay
 * typed text as keys. Classification is a membership lookup in small static arrays.
 */
using System.Linq;

namespace BrineVio.Core.Services.Calculator
{
    public static class CalculatorKeyExtensions
    {
        private static readonly CalculatorKey[] OperationKeys =
        {
            CalculatorKey.Multiply,
            CalculatorKey.Divide,
            CalculatorKey.Plus,
            CalculatorKey.Minus
        };

        /// <summary>
        /// Order has no effect, because only membership is checked.
        /// </summary>
        private static readonly CalculatorKey[] NumberKeys =
        {
            CalculatorKey.Nine,
            CalculatorKey.Eight,
            CalculatorKey.Seven,
            CalculatorKey.Six,
            CalculatorKey.Five,
            CalculatorKey.Four,
            CalculatorKey.Three,
            CalculatorKey.Two,
            CalculatorKey.One,
            CalculatorKey.Zero,
        };

        private static readonly CalculatorKey[] BracketKeys =
        {
            CalculatorKey.BracketOpen,
            CalculatorKey.BracketClose,
        };
        
        /// <summary>
        /// A digit key's text is its underlying integer value, so it is the right character only
        /// while each digit key's value equals its digit. PlusMinus renders as "-" like Minus, and
        /// the engine tells the two apart only by spacing. Keys not listed here, such as Clear or
        /// Backspace, render as an empty string.
        /// </summary>
        public static string GetText(this CalculatorKey key)
        {
            switch (key)
            {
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
                    return ((int) key).ToString();
                case CalculatorKey.Plus:
                    return "+";
                case CalculatorKey.Minus:
                    return "-";
                case CalculatorKey.Multiply:
                    return "*";
                case CalculatorKey.Divide:
                    return "/";
                case CalculatorKey.Point:
                    return ".";
                case CalculatorKey.PlusMinus:
                    return "-";
                case CalculatorKey.BracketOpen:
                    return "(";
                case CalculatorKey.BracketClose:
                    return ")";
                default:
                    return "";
            }
        }
        
        /// <summary>
        /// Unrecognized characters return false. The key is set to Zero only because an out value
        /// must be assigned, so callers must check the return value before using it. The index
        /// matters only for '-', which is a sign at position 0 and an operation anywhere else.
        /// </summary>
        public static bool TryGetCalculationKey(char symbol, int indexInCalculationText, out CalculatorKey key)
        {
            switch (symbol)
            {
                case '0':
                    key = CalculatorKey.Zero;
                    break;
                case '1':
                    key = CalculatorKey.One;
                    break;
                case '2':
                    key = CalculatorKey.Two;
                    break;
                case '3':
                    key = CalculatorKey.Three;
                    break;
                case '4':
                    key = CalculatorKey.Four;
                    break;
                case '5':
                    key = CalculatorKey.Five;
                    break;
                case '6':
                    key = CalculatorKey.Six;
                    break;
                case '7':
                    key = CalculatorKey.Seven;
                    break;
                case '8':
                    key = CalculatorKey.Eight;
                    break;
                case '9':
                    key = CalculatorKey.Nine;
                    break;
                case '+':
                    key = CalculatorKey.Plus;
                    break;
                case '-':
                    //a leading - is the sign of the number, else it's an operation
                    key = indexInCalculationText == 0 ? CalculatorKey.PlusMinus : CalculatorKey.Minus;
                    break;
                case '*':
                    key = CalculatorKey.Multiply;
                    break;
                case '/':
                    key = CalculatorKey.Divide;
                    break;
                case '.':
                    key = CalculatorKey.Point;
                    break;
                case '(':
                    key = CalculatorKey.BracketOpen;
                    break;
                case ')':
                    key = CalculatorKey.BracketClose;
                    break;
                default:
                    key = CalculatorKey.Zero;
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Point, PlusMinus and brackets are not operations, so the engine's backward scans for the
        /// current number pass over them.
        /// </summary>
        public static bool IsOperationKey(this CalculatorKey key)
        {
            return OperationKeys.Contains(key);
        }

        public static bool IsNumber(this CalculatorKey key)
        {
            return NumberKeys.Contains(key);
        }
        
        public static bool IsBracketKey(this CalculatorKey key)
        {
            return BracketKeys.Contains(key);
        }
    }
}
