/*
 * Shows measurement data in a bottom popup page for tablets. It gives the base page its cancel
 * area, main view and toolbar from the XAML, plus the view model's device info adapter. On Android
 * the constructor shrinks the cancel font, sizes the refresh button and raises the toolbar. Tapped
 * list rows are deselected at once.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MvvmCross.Forms.Views;
using BrineVio.Core.ViewModels;

using BrineVio.Core.Adapters;
using BrineVio.Core.Services;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using BrineVio.Core.Views.Pages.Projects;
using BrineVio.Core.ViewModels.Projects.MeasurementData;
using Seldenor.FormsKit;

namespace BrineVio.Core.Views.Pages.Projects.MeasurementData
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MeasurementDataTabletPage : MvxBottomPopupPageBase<MeasurementViewModel>
	{
		#region Properties

		protected override IDeviceInfoAdapter DeviceInfoAdapter => ViewModel.DeviceInfoAdapter;
		protected override View ViewCancellable => boxViewCancellable;
		protected override View MainView => measurementView;
		protected override View ToolbarView => toolbar;

		bool IsBrokenAndroidKeyboardLayout => this.IsAndroid();

		#endregion

		#region Initializer

		public MeasurementDataTabletPage()
		{
			InitializeComponent();
			if (Device.RuntimePlatform == global::Xamarin.Forms.Device.Android)
			{
				buttonCancel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button));
				// Width and minimum width both take _toolbarHeight, so the layout cannot shrink
				// the button below that value.
				buttonRefresh.WidthRequest = buttonRefresh.MinimumWidthRequest = _toolbarHeight;
				global::Xamarin.Forms.PlatformConfiguration.AndroidSpecific.VisualElement.SetElevation(toolbar.On<global::Xamarin.Forms.PlatformConfiguration.Android>(), 4f);
			}

			// When IsAndroid reports true, the base page's keyboard offset is switched off.
			if (IsBrokenAndroidKeyboardLayout)
				HasKeyboardOffset = false;
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Screens under 800 units tall get 0.8, taller ones 0.6, so 700 gives 0.8 and 1024 gives
		/// 0.6.
		/// </summary>
		protected override double GetLayoutProportionalHeight(double height)
			=> height < 800 ? 0.8 : 0.6;

		#endregion

		#region Event Handlers

		private void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// Clearing the selection below raises this event again with a null item, and returning
			// here ends that second pass.
			if (e.SelectedItem == null)
				return;

			((ListView)sender).SelectedItem = null; // de-select the row
		}

		#endregion
	}
}
