/*
 * Maps a list row's view model to a row height. ProjectDataGliederungListItemViewModel rows get
 * SmallHeight, and every other value, null included, gets NormalHeight.
 */
using BrineVio.Core.Models.Azure;
using BrineVio.Core.ViewModels.Projects.ProjectData.Items;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BrineVio.Core.Views.ValueConverters
{
    public class ProjectDataToCellHeightConverter : IValueConverter
    {
        public double SmallHeight { get; set; }

        public double NormalHeight { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value switch
        {
            ProjectDataGliederungListItemViewModel _
            => SmallHeight,

            _ => NormalHeight,
        };

        /// <summary>
        /// Always returns 0.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => 0;
    }
}
