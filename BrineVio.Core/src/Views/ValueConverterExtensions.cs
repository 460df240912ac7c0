/*
 * Lets code call a converter outside a binding. It passes null for the target type, parameter and
 * culture, and casts the result to T.
 */
using System;
using System.Text;
using Xamarin.Forms;

namespace BrineVio.Core.Views
{
    public static class ValueConverterExtensions
    {
        public static T SimpleConvert<T>(this IValueConverter converter, object value)
        {
            return (T)converter.Convert(value, default(Type), default(object), default(System.Globalization.CultureInfo));
        }
    }
}
