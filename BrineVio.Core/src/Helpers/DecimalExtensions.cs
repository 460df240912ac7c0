/*
 * Parses and formats decimals with the invariant culture. Values print with three decimals unless
 * they carry more stored decimal places than the caller allows.
 */
namespace BrineVio.Core.Helpers
{
	using System;
	using System.Globalization;

	public static class DecimalExtensions
	{
		public static bool TryParse(this string source, out decimal decimalValue) =>
			decimal.TryParse(source, NumberStyles.Any, CultureInfo.InvariantCulture, out decimalValue);

		public static string ToHumanizedString(this decimal decimalValue) => 
			decimalValue.ToString("0.000", CultureInfo.InvariantCulture);

		public static string ToDecimalNormalizedString(this decimal decimalValue, int maxDecimalCount)
		{
			// On little-endian hardware, byte 2 of the flags word from GetBits is the scale, which
			// is the count of stored decimal places: 1.2345m gives 4 and 1.50m gives 2.
			var decimalCount = BitConverter.GetBytes(decimal.GetBits(decimalValue)[3])[2];

			// With maxDecimalCount 3, 1.50m (scale 2) prints "1.500", while 1.2345m (scale 4)
			// prints its full "1.2345".
			return decimalCount <= maxDecimalCount ? decimalValue.ToHumanizedString() : decimalValue.ToString(CultureInfo.InvariantCulture);
		}
	}
}
