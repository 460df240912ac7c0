/*
 * Parses and formats doubles with the invariant culture, so the decimal separator is a dot;
 * formatting 2.5 gives "2.500".
 */
namespace BrineVio.Core.Helpers
{
    using System.Globalization;

    public static class DoubleExtensions
    {
        /// <summary>
        /// This is not an extension method, so call it as DoubleExtensions.Parse; double.Parse
        /// throws on null or unreadable text.
        /// </summary>
        public static double Parse(string source) =>
            double.Parse(source, NumberStyles.Any, CultureInfo.InvariantCulture);

        public static string ToHumanizedString(this double doubleValue) => 
            doubleValue.ToString("0.000", CultureInfo.InvariantCulture);
    }
}
