/*
 * Converts the editor mode to a boolean for bindings and back. Simplified maps to true and any
 * other mode to false; in reverse, true gives Simplified and false gives Default.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

using BrineVio.Core.Models.Projects.MeasurementData;

namespace BrineVio.Core.Views.Pages.Projects.MeasurementData
{
    public class MeasurementDataEditorModeToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-bool target type or a non-mode value yields false instead of an error.
            if (targetType != typeof(bool))
                return false;

            if (!(value is MeasurementDataEditorMode editorMode))
                return false;

            return editorMode == MeasurementDataEditorMode.Simplified;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A mismatched target type or a non-bool value falls back to Default.
            if (targetType != typeof(MeasurementDataEditorMode))
                return MeasurementDataEditorMode.Default;

            if (!(value is bool editorMode))
                return MeasurementDataEditorMode.Default;

            return editorMode ? MeasurementDataEditorMode.Simplified : MeasurementDataEditorMode.Default;
        }
    }
}
