/*
 * Colours a project data row from its view model. The negative-Diff rule is checked before the
 * IsCoKM check, and values that are not ProjectDataListItemViewModelBase get DefaultColor.
 */
using BrineVio.Core.ViewModels.Projects.ProjectData.Items;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BrineVio.Core.Views.ValueConverters
{
    public class ProjectDataToColorConverter : IValueConverter
    {
        public Color CustomColor { get; set; }

        public Color DefaultColor { get; set; }

        public Color DiffNegativeColor { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ProjectDataListItemViewModelBase item)
            {
                // The Diff rule is off while DiffNegativeColor keeps its default value. A null
                // Diff also skips the rule, and such a row falls through to the IsCoKM test.
                if(DiffNegativeColor != default)
                {
                    if(item.Diff.HasValue && item.Diff.Value < decimal.Zero)
                    {
                        return DiffNegativeColor;
                    }
                }
                

                // Reached only when the Diff rule did not apply. With the rule on, a Diff of -3
                // returns DiffNegativeColor even for an IsCoKM row.
                if(item.IsCoKM())
                {
                    return CustomColor;
                }
            }

            return DefaultColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }
}
