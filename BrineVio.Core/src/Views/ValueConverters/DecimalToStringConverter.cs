/*
 * Formats a decimal for display through ToHumanizedString. Any other value, null included, shows
 * as an empty string.
 */
using BrineVio.Core.Helpers;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BrineVio.Core.Views.ValueConverters
{
    public class DecimalToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is decimal decimalValue
            ? decimalValue.ToHumanizedString()
            : string.Empty;

        /// <summary>
        /// Never parses the text back; it always returns zero.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => decimal.Zero;
    }
}
