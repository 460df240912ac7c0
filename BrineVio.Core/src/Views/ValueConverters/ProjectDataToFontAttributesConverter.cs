/*
 * Returns bold when the row's model satisfies IsKTMJ and normal for all other rows and values.
 * ConvertBack returns null.
 */
using BrineVio.Core.Models.Azure;
using BrineVio.Core.ViewModels.Projects.ProjectData.Items;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BrineVio.Core.Views.ValueConverters
{
    public class ProjectDataToFontAttributesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values that are not rows, null included, skip the model check and get
            // FontAttributes.None.
            if(value is ProjectDataListItemViewModelBase item)
            {
                if(item.Model.IsKTMJ())
                {
                    return FontAttributes.Bold;
                }
            }

            return FontAttributes.None;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }
}
