/*
 * Defines calculator keys and an engine that turns key presses into an expression text and a
 * result text, both observable through property-change events.
 */
using System.ComponentModel;

namespace BrineVio.Core.Services.Calculator
{
    public enum CalculatorKey
    {
        Zero = 0,
        One = 1,
        Two = 2,
        Three = 3,
        Four = 4,
        Five = 5,
        Six = 6,
        Seven = 7,
        Eight = 8,
        Nine = 9,

        /// <summary>
        /// Digits keep their own values, 0 to 9, while operator keys start at 20, apart from them.
        /// </summary>
        Backspace = 20,
        Clear = 21,
        PlusMinus = 22,
        Divide = 23,
        Multiply = 24,
        Minus = 25,
        Plus = 26,
        Equal = 27,
        Point = 28,
        BracketOpen = 29,
        BracketClose = 30,
    }

    public interface ICalculatorEngine : INotifyPropertyChanged
    {
        string CalculationText { get; }

        string ResultText { get; }

        void ProcessKeyPress(CalculatorKey key);

        void SetCalculationText(string text);
    }
}
