/*
 * Formats ints with three decimal places and raises an int to a non-negative power.
 */
namespace BrineVio.Core.Helpers
{
    using System.Globalization;

    public static class IntExtensions
    {
        public static string ToHumanizedString(this int intValue) => 
            intValue.ToString("0.000", CultureInfo.InvariantCulture);

        /// <summary>
        /// Uses square-and-multiply: each set bit of pow multiplies ret by the current square. For
        /// 3.Pow(5), pow 101b gives ret 3, then x 9, then x 81 and ret 243. Pow 0 returns 1.
        /// Results past the int range wrap in the default unchecked context.
        /// </summary>
        public static int Pow(this int x, uint pow)
        {
            int ret = 1;
            while (pow != 0)
            {
                if ((pow & 1) == 1)
                    ret *= x;

                x *= x;
                pow >>= 1;
            }
            return ret;
        }
    }
}
