/*
 * Returns NegativeColor for numbers below zero and DefaultColor for all other values.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BrineVio.Core.Views.ValueConverters
{
    public class NumberToColorConverter : IValueConverter
    {
        public Color NegativeColor { get; set; }

        public Color DefaultColor { get; set; }

        /// <summary>
        /// Tests only boxed decimal, double and float. A boxed int of -5 matches none of them and
        /// gets DefaultColor. NaN and -0.0 are not below zero, so they also get DefaultColor.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value switch
        {
            decimal decimalValue
                => decimalValue < decimal.Zero
                ? NegativeColor
                : DefaultColor,

            double doubleValue
                => doubleValue < 0.0
                ? NegativeColor
                : DefaultColor,

            float floatValue
                => floatValue < 0.0f
                ? NegativeColor
                : DefaultColor,

            _ => DefaultColor,
        };

        /// <summary>
        /// Always returns the int 0.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => 0;
    }
}
