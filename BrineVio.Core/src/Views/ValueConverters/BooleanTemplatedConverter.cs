using System;
using System.Globalization;
using Xamarin.Forms;

namespace BrineVio.Core.Views.ValueConverters
{
    public class BooleanTemplatedConverter<T> : IValueConverter
    {
        public T True { get; set; }

        public T False { get; set; }

        /// <summary>
        /// true gives True. false, null and values that are not booleans give False.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is bool boolValue && boolValue
            ? True
            : False;

        /// <summary>
        /// A value equal to True gives true, anything else false, so the "not" instance turns
        /// a value back into its negation.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            Equals(value, True);
    }
}
