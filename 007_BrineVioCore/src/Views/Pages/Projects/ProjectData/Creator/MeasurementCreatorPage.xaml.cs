using System;

using Seldenor.FormsKit;

using BrineVio.Core.Adapters;
using BrineVio.Core.ViewModels.Projects.ProjectData.Creator;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace BrineVio.Core.Views.Pages.Projects.ProjectData.Creator
{
    public partial class MeasurementCreatorPage : MvxBottomPopupPageBase<MeasurementCreatorViewModel>
    {
        protected override IDeviceInfoAdapter DeviceInfoAdapter => ViewModel.DeviceInfoAdapter;

        protected override View ViewCancellable => boxViewCancellable;

        protected override View MainView => scrollViewForm;

        protected override View ToolbarView => toolbar;

        private bool IsBrokenAndroidKeyboardLayout => this.IsAndroid() && this.IsTablet();

        public MeasurementCreatorPage()
        {
            InitializeComponent();

			if (Device.RuntimePlatform == Device.Android)
			{
				buttonCancel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Button));
				buttonSave.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Button));

				Xamarin.Forms.PlatformConfiguration.AndroidSpecific.VisualElement.SetElevation(toolbar.On<Android>(), 4f);
			}

			if (IsBrokenAndroidKeyboardLayout)
			{
				HasKeyboardOffset = false;
			}
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (this.IsiOS())
            {
				ViewModel.KeyboardAdapter.Appearing += KeyboardAdapter_Appearing;
            }
        }

		protected override void OnDisappearing()
		{
            base.OnDisappearing();

			// Same iOS check as OnAppearing, so each subscription is paired with this removal.
			if (this.IsiOS())
			{
				ViewModel.KeyboardAdapter.Appearing -= KeyboardAdapter_Appearing;
			}
		}

        void KeyboardAdapter_Appearing(object sender, bool e)
        {
			LayoutChildren(Width, Height, true);
        }

        void Handle_Gliederung1_Completed(object sender, EventArgs e)
        {
			entryGliederung2.Focus();
        }

		void Handle_Gliederung2_Completed(object sender, System.EventArgs e)
		{
			entryGliederung3.Focus();
		}

		void Handle_Gliederung3_Completed(object sender, System.EventArgs e)
		{
			entryGliederung4.Focus();
		}

		void Handle_Gliederung4_Completed(object sender, System.EventArgs e)
        {
            ViewModel.SaveCommand.Execute();
        }

        /// <summary>
        /// Share of the height the popup takes. A shown keyboard (height above 0) raises it, e.g.
        /// 0.6 instead of 0.4 at height 800 or more.
        /// </summary>
        protected override double GetLayoutProportionalHeight(double height) => ViewModel.KeyboardAdapter.Height > 0
            ? height >= 800 ? 0.6 : 0.8
            : height >= 800 ? 0.4 : height >= 600 ? 0.6 : 0.7;

		protected override bool LayoutChildren(double width, double height, bool forceLayout)
        {
			// forceLayout lets the keyboard handler relayout even when ShouldLayout returns false.
			bool shouldLayout = ShouldLayout(width, height) || forceLayout;

			if(shouldLayout) 
			{
				float x = 0;
                if (this.IsPhone() && this.IsiOS()) {
					var safeAreaInsets = DeviceInfoAdapter.SafeAreaInsets.Value;
					x = safeAreaInsets.Left + safeAreaInsets.Right;

					// Only in landscape do the side insets become a right margin. Portrait clears
					// it so an earlier landscape margin does not stay.
					if (width > height) {
						toolbar.Margin =  new Thickness(0, 0, x, 0);

                        scrollViewForm.Margin = new Thickness(0, 0, x, 0);
					} else {
						toolbar.Margin = new Thickness();

						scrollViewForm.Margin = new Thickness();
					}
				}
				// Horizontal padding is 12 plus half the width beyond 200, less the safe-area sum,
				// never below 12. Width 600 with x 0 gives 112; width 380 gives 12.
				gridForm.Padding = new Thickness(12.0 + System.Math.Max(0.0, width / 2.0 - 200.0 - x), 12.0);
			}

            return base.LayoutChildren(width, height, forceLayout);
        }
    }
}
