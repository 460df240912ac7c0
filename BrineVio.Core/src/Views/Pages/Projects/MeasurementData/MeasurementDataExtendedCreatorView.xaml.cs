/*
 * Supplies CreatorViewBase with this page's three XAML entries and, the first time the quantity
 * entry becomes enabled, moves focus to the default field.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineVio.Core.Views.Pages.Projects.MeasurementData
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MeasurementDataExtendedCreatorView : CreatorViewBase
	{
		/// <summary>
		/// Set once the auto-focus has fired, so later enable toggles leave focus alone.
		/// </summary>
		bool _entryGotFocusAlready = false;

		public MeasurementDataExtendedCreatorView()
		{
			InitializeComponent();

			entryNewQuantity.PropertyChanged += (s, e) =>
			{
				if (!_entryGotFocusAlready && e.PropertyName == VisualElement.IsEnabledProperty.PropertyName && entryNewQuantity.IsEnabled)
				{
					_entryGotFocusAlready = true;
					// Queued on the main thread so focusing runs after the current property-change
					// handling finishes.
					Device.BeginInvokeOnMainThread(() =>
					{
						FocusDefaultField();
					});
				}
			};
		}

		protected override Seldenor.FormsKit.ExtendedEntry EntryNewText => entryNewText;

		protected override Seldenor.FormsKit.ExtendedEntry EntryNewQuantity => entryNewQuantity;

		protected override Seldenor.FormsKit.ExtendedEntry EntryNewFormula => entryNewFormula;
	}
}
