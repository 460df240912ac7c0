/*
 * String helpers for culture-aware containment, single-character checks, matching a number against
 * allowed values by hundreds or tens, breaking text into fixed-width lines, and rewriting every
 * number inside a formula. The two formula methods share one regex and one match evaluator and
 * differ only in how each parsed decimal is formatted.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace BrineVio.Core.Helpers
{
    public static class StringExtentions
    {
        /// <summary>
        /// Relies on IndexOf with the given comparison; an empty toCheck is found at index 0, so
        /// the result is true.
        /// </summary>
        public static bool Contains(this string source, string toCheck, StringComparison comp)
        {
            return source.IndexOf(toCheck, comp) >= 0;
        }

        public static bool IsOnlyOneChar(this string input, char c)
        {
            // Empty input returns false, even though no character differs from c.
            if (input.Length == 0)
            {
                return false;
            }

            for (int i = 0; i < input.Length; i++)
            {
                if (input[i] != c)
                {
                    return false;
                }
            }

            return true;
        }

        public static bool IsInAllowedRange(this string value, int[] allowedValues)
        {
            // Rounds down to a multiple of om, e.g. Crop(1234, 100) is 1200 and Crop(1234, 10) is
            // 1230.
            int Crop(int valueToCrop, int om)
            {
                return valueToCrop - valueToCrop % om;
            }

            if (allowedValues == null || allowedValues.Length == 0)
            {
                return false;
            }

            // Non-numeric input, including null, falls through to false.
            if (int.TryParse(value, out int intValue))
            {
                foreach (int av in allowedValues)
                {
                    // Matches either the allowed value cropped to hundreds or the same tens.
                    // Example: allowed 1234 accepts 1200 and 1230 to 1239, but rejects 1240 and
                    // 1201.
                    if (intValue == Crop(av, 100))
                    {
                        return true;
                    }
                    else
                    {
                        if (Crop(intValue, 10) == Crop(av, 10))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Adds Environment.NewLine after each full chunk but not after the last. Example:
        /// "abcdefg" with chunkSize 3 gives "abc", "def" and "g" on three lines.
        /// </summary>
        public static string Split(this string text, int chunkSize)
        {
            if (text is null)
            {
                return null;
            }

            if (text == string.Empty)
            {
                return string.Empty;
            }

            // Text no longer than one chunk is returned unchanged, with no line break.
            if (text.Length <= chunkSize)
            {
                return text;
            }

            var result = new StringBuilder();
            for (int i = 0; i < text.Length; i += chunkSize)
            {
                result.Append(text.Substring(i, Math.Min(chunkSize, text.Length - i)));
                if (i + chunkSize < text.Length)
                {
                    result.Append(Environment.NewLine);
                }
            }

            return result.ToString();
        }

        public static string ToNormalizedFormula(this string text)
        {
            if (text is null)
            {
                return null;
            }

            if (text == string.Empty)
            {
                return string.Empty;
            }

            // Each unsigned integer or decimal run, e.g. "12.5" in "2*12.5", is replaced by its
            // normalized form; signs, operators and other text stay in place.
            return Regex.Replace(text, @"\d+(\.\d+)?", match => MatchFormulaDecimal(match), RegexOptions.None);
        }

        public static string RevertNormalizedFormula(this string text)
        {
            if (text is null)
            {
                return null;
            }

            if (text == string.Empty)
            {
                return string.Empty;
            }

            return Regex.Replace(text, @"\d+(\.\d+)?", match => MatchFormulaDecimal(match, true), RegexOptions.None);
        }

        private static string MatchFormulaDecimal(Match match, bool isRevert = false)
        {
            if (match.Groups.Count > 0)
            {
                // Group 0 is the whole match; text that DecimalExtensions cannot parse is returned
                // exactly as matched.
                string formulaDecimal = match.Groups[0].Value;
                if (DecimalExtensions.TryParse(formulaDecimal, out decimal value))
                {
                    // Revert formats with G29 in invariant culture, which drops trailing zeros, so
                    // a decimal 12.500 becomes "12.5"; the forward direction passes 3 to
                    // ToDecimalNormalizedString.
                    return isRevert ? value.ToString("G29", System.Globalization.CultureInfo.InvariantCulture) : value.ToDecimalNormalizedString(3);
                }

                return formulaDecimal;
            }

            return null;
        }
    }
}
