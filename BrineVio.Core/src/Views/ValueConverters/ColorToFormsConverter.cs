/*
 * Turns a System.Drawing colour into a Forms colour. Any other value, null included, becomes
 * Color.Default, and ConvertBack always returns null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BrineVio.Core.Views.ValueConverters
{
    public class ColorToFormsConverter : IValueConverter
    {
        /// <summary>
        /// Passes the byte channels (0–255) to the integer FromRgba overload, so (255, 128, 0, 255)
        /// keeps its channel values and full alpha.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is System.Drawing.Color color
            ? Color.FromRgba(
                color.R,
                color.G,
                color.B,
                color.A)
            : Color.Default;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }
}
