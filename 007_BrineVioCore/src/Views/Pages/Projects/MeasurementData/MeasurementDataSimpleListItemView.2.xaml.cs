using Seldenor.FormsKit;
using BrineVio.Core.Models.Projects.MeasurementData;
using Xamarin.Forms;

namespace BrineVio.Core.Views.Pages.Projects.MeasurementData
{
    public partial class MeasurementDataSimpleListItemView : Grid
    {
		/// <summary>
		/// Rows use Default until the host sets a mode; OneWay never writes row changes back.
		/// </summary>
		public static readonly BindableProperty EditorModeProperty = BindableProperty.Create(
			nameof(EditorMode),
			typeof(MeasurementDataEditorMode),
			typeof(MeasurementDataSimpleListItemView),
			MeasurementDataEditorMode.Default,
			BindingMode.OneWay);
	}
}
