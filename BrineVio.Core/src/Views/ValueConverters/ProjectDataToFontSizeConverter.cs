/*
 * Sizes row text by the kind of row, around a base size fixed when the converter is created.
 */
using BrineVio.Core.Models.Azure;
using BrineVio.Core.ViewModels.Projects.ProjectData.Items;
using System;
using System.Globalization;
using Xamarin.Forms;
using Seldenor.FormsKit;

namespace BrineVio.Core.Views.ValueConverters
{
    public class ProjectDataToFontSizeConverter : IValueConverter
    {
        private readonly double _defaultSize;

        public ProjectDataToFontSizeConverter() : base()
        {
            // Tablets use the platform's Small named size for labels, and phones use a fixed 12.
            _defaultSize = this.IsTablet()
                ? Device.GetNamedSize(NamedSize.Small, typeof(Label))
                : 12.0;
        }

        /// <summary>
        /// Arms are tried in order, so a Gliederung row matches first. On a phone the base of 12
        /// gives 10 for a Gliederung row, 14 for an IsM row, and 12 for any other value.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value switch
        {
            ProjectDataGliederungListItemViewModel _ => _defaultSize - 2.0,

            ProjectDataListItemViewModelBase item => (item.Model.IsM()
                ? _defaultSize + 2.0
                : _defaultSize),

            _ => _defaultSize
        };

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }
}
