/*
 * Drives CalculatorEngine key by key, the way the formula editor does, and checks two texts: the
 * expression it built and its result with three decimals. Press feeds a space-separated key script
 * into a new engine, and Key maps each token to a CalculatorKey. Other tests replay a whole string
 * through SetCalculationText and check how characters and keys map to text.
 */
using System.Linq;
using BrineVio.Core.Services.Calculator;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace BrineVio.Tests.Rules
{
    /// <summary>
    /// The calculator's key rules, as the formula editor drives it.
    /// </summary>
    public class CalculatorEngineTests
    {
        private static CalculatorEngine Press(string keys)
        {
            var engine = new CalculatorEngine(NullLogger<CalculatorEngine>.Instance);
            // Filtering out empty tokens lets scripts contain double spaces; "" yields an engine
            // with no keys pressed.
            foreach (var key in keys.Split(' ').Where(k => k.Length > 0))
            {
                engine.ProcessKeyPress(Key(key));
            }
            return engine;
        }

        /// <summary>
        /// Digit tokens are cast from their number, so the digit keys' enum values must equal the
        /// digits. Any other unlisted token throws from int.Parse.
        /// </summary>
        private static CalculatorKey Key(string key) => key switch
        {
            "+" => CalculatorKey.Plus,
            "-" => CalculatorKey.Minus,
            "*" => CalculatorKey.Multiply,
            "/" => CalculatorKey.Divide,
            "." => CalculatorKey.Point,
            "(" => CalculatorKey.BracketOpen,
            ")" => CalculatorKey.BracketClose,
            "=" => CalculatorKey.Equal,
            "±" => CalculatorKey.PlusMinus,
            "<" => CalculatorKey.Backspace,
            "C" => CalculatorKey.Clear,
            _ => (CalculatorKey)int.Parse(key),
        };

        /// <summary>
        /// Cases shown by the data: leading zeros stay in the text, and a second operator replaces
        /// the first. A leading "+" is dropped, a leading point gets a 0, and a second point is
        /// ignored. "=" adds no text, so the digits join into 34. 10/3 is cut to 3.333, and a
        /// trailing operator keeps the last result.
        /// </summary>
        [Theory]
        [InlineData("0 0 7", "007", "7.000")]
        [InlineData("3 + * 4", "3 * 4", "12.000")]
        [InlineData("+ 3", "3", "3.000")]
        [InlineData(". 5", "0.5", "0.500")]
        [InlineData("1 . 2 . 3", "1.23", "1.230")]
        [InlineData("( 1 + 2 ) * 3", "( 1 + 2 ) * 3", "9.000")]
        [InlineData("3 + ± 2", "3 + -2", "1.000")]
        [InlineData("3 = 4", "34", "34.000")]
        [InlineData("7 / 2", "7 / 2", "3.500")]
        [InlineData("1 0 / 3", "10 / 3", "3.333")]
        [InlineData("± 3 * 4", "-3 * 4", "-12.000")]
        [InlineData("3 +", "3 +", "3.000")]
        public void KeysBuildTextAndResult(string keys, string text, string result)
        {
            var engine = Press(keys);

            Assert.Equal(text, engine.CalculationText);
            Assert.Equal(result, engine.ResultText);
        }

        [Fact]
        public void BackspaceAndSignToggleRecompute()
        {
            // Backspace removes the last digit and the result follows, 12 becoming 1.000.
            var engine = Press("1 2 <");
            Assert.Equal("1", engine.CalculationText);
            Assert.Equal("1.000", engine.ResultText);

            // The sign toggle acts on the last number only: 12 + −34 = −22.
            engine = Press("1 2 + 3 4 ±");
            Assert.Equal("12 + -34", engine.CalculationText);
            Assert.Equal("-22.000", engine.ResultText);
        }

        [Fact]
        public void BracketsAndOperatorsAreRejectedWhereTheyCannotStand()
        {
            // A closing bracket is refused with no open bracket or straight after an operator. A
            // point after ")" starts a new "0." number.
            Assert.Equal("", Press(")").CalculationText);
            Assert.Equal("3 +", Press("3 + )").CalculationText);
            Assert.Equal("( 3 ) 0.", Press("( 3 ) .").CalculationText);
            // With a bracket still open no result is computed, and ResultText stays "0".
            Assert.Equal("0", Press("( 1 + 2").ResultText);
        }

        [Fact]
        public void ErrorsKeepThePreviousResult()
        {
            // Dividing by zero keeps the result of "1.0", which is 1.000.
            Assert.Equal("1.000", Press("1 . 0 / 0").ResultText);
            // After the last digit the product is 100000 × 100000 = 10^10, which errors. The
            // result shown is the one before it, 100000 × 10000 = 10^9.
            Assert.Equal("1000000000.000", Press("1 0 0 0 0 0 * 1 0 0 0 0 0").ResultText);
        }

        [Fact]
        public void ClearEmptiesEverything()
        {
            // Clear empties both texts, so the result is "" rather than "0".
            var engine = Press("1 + 2 C");

            Assert.Equal("", engine.CalculationText);
            Assert.Equal("", engine.ResultText);
        }

        /// <summary>
        /// Replay drops characters that map to no key, such as "," and "x". A "-" after "(" stays a
        /// minus, giving 2 × (−3) = −6. The "-" in "3*-2" replaces the "*", giving 3 − 2 = 1.
        /// </summary>
        [Theory]
        [InlineData("1,5", "15", "15.000")]
        [InlineData("2 x 3", "23", "23.000")]
        [InlineData("2*(-3)", "2 * ( - 3 )", "-6.000")]
        [InlineData("3*-2", "3 - 2", "1.000")]
        public void SetCalculationTextReplaysCharacters(string input, string text, string result)
        {
            var engine = new CalculatorEngine(NullLogger<CalculatorEngine>.Instance);

            engine.SetCalculationText(input);

            Assert.Equal(text, engine.CalculationText);
            Assert.Equal(result, engine.ResultText);
        }

        [Fact]
        public void KeyTextsAndCharacterMapping()
        {
            // The sign key shows as "-" and "=" shows no text, which is why "3 = 4" reads "34".
            Assert.Equal("-", CalculatorKey.PlusMinus.GetText());
            Assert.Equal("", CalculatorKey.Equal.GetText());
            // Which key "-" maps to depends on the position given: 0 yields the sign toggle and 2
            // yields the minus operator. Unmapped characters report false.
            Assert.True(CalculatorKeyExtensions.TryGetCalculationKey('-', 0, out var first));
            Assert.Equal(CalculatorKey.PlusMinus, first);
            Assert.True(CalculatorKeyExtensions.TryGetCalculationKey('-', 2, out var later));
            Assert.Equal(CalculatorKey.Minus, later);
            Assert.False(CalculatorKeyExtensions.TryGetCalculationKey('x', 0, out _));
        }
    }
}
