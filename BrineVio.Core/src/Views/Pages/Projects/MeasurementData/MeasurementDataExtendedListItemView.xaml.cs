/*
 * Declares a Grid-based list item view that exposes the measurement data editor mode as a bindable
 * property.
 */
using BrineVio.Core.Models.Projects.MeasurementData;
using Xamarin.Forms;

namespace BrineVio.Core.Views.Pages.Projects.MeasurementData
{
    public partial class MeasurementDataExtendedListItemView : Grid
    {
        /// <summary>
        /// Defaults to MeasurementDataEditorMode.Default and binds one-way, so the view only
        /// receives the mode from its source.
        /// </summary>
        public static readonly BindableProperty EditorModeProperty = BindableProperty.Create(nameof(EditorMode), typeof(MeasurementDataEditorMode), typeof(MeasurementDataExtendedListItemView), MeasurementDataEditorMode.Default, BindingMode.OneWay);
    }
}
