using System;
using System.Globalization;
using Xamarin.Forms;

namespace BrineVio.Core.Views.ValueConverters
{
    public class FlexItemFitWidthConverter : IValueConverter
    {
        /// <summary>
        /// Width of one picture tile before it is stretched.
        /// </summary>
        private const double ItemWidth = 140d;

        /// <summary>
        /// Takes the width of the wrapping layout and gives the width of one item. With the
        /// parameter True the items of a row are widened so that the row is filled: a width of
        /// 500 holds 3 items of 166.67. Without it, or before the layout has a width, the tile
        /// keeps its own width of 140.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is double width) || width <= 0d)
                return ItemWidth;

            if (!bool.TryParse(parameter?.ToString(), out var fit) || !fit)
                return ItemWidth;

            var itemsPerRow = Math.Max(1d, Math.Floor(width / ItemWidth));

            // The result is floored to avoid a rounding overflow that would push the last item of
            // a row onto the next one.
            return Math.Floor(width / itemsPerRow * 100d) / 100d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }
}
