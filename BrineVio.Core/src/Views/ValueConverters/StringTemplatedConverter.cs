/*
 * Returns NotEmptyString for a non-empty string and EmptyString for everything else. ConvertBack
 * returns null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BrineVio.Core.Views.ValueConverters
{
    public class StringTemplatedConverter<T> : IValueConverter
    {
        public T EmptyString { get; set; }

        public T NotEmptyString { get; set; }

        /// <summary>
        /// Null, non-string values and "" give EmptyString. Whitespace such as " " counts as not
        /// empty.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is string stringValue
            ? !string.IsNullOrEmpty(stringValue)
                ? NotEmptyString
                : EmptyString
            : EmptyString;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }
}
