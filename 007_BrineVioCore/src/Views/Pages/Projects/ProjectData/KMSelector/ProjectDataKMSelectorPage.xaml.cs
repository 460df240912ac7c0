using Rg.Plugins.Popup.Pages;
using MvvmCross.Forms.Views;
using BrineVio.Core.ViewModels.Projects.ProjectData.KMSelector;
using BrineVio.Core.ViewModels.Projects.ProjectData.Items;
using Seldenor.FormsKit;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace BrineVio.Core.Views.Pages.Projects.ProjectData.KMSelector
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProjectDataKMSelectorPage : MvxPopupPage<ProjectDataKMSelectorViewModel>
	{
		double _lastWidth;
		double _lastHeight;

		public ProjectDataKMSelectorPage()
		{
			InitializeComponent();
		}


		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();
			if (XamarinExtensions.IsiOS(this))
			{
				global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<global::Xamarin.Forms.PlatformConfiguration.iOS>(), XamarinExtensions.IsPhone(this) && ViewModel.DeviceInfoAdapter.SafeAreaInsets.HasValue);
			}
		}

		void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem == null)
			{
				return;
			}

			// Keep the item before clearing. Clearing raises ItemSelected again with null, which
			// the check above ignores, and it lets the same row be picked again.
			var selectedItem = e.SelectedItem;
			((ListView)sender).SelectedItem = null;

			if (selectedItem is ProjectDataListItemViewModelBase selectedWell)
			{
				ViewModel.ItemSelectedCommand.Execute(selectedWell);
			}
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			if (width <= 0 || height <= 0)
			{
				return;
			}

			// An unchanged size skips relayout, and also skips base.
			if (_lastWidth == width && _lastHeight == height)
			{
				return;
			}

			_lastWidth = width;
			_lastHeight = height;

			// Below 600 wide the panel takes 85%, otherwise 75%. At width 400 the panel is 340 and
			// the tap-to-close area is x=340, 60 wide. At width 800 they are 600 and 200.
			var cancelWidthPercentage = width < 600 ? .85 : .75;

			var statusBarHeight = ViewModel.DeviceInfoAdapter.StatusBarHeightInPoints;
			var softButtonsHeight = ViewModel.DeviceInfoAdapter.SoftButtonsBarHeightInPoints;
			var cellHeight = (double)Resources["cellHeight"];

			AbsoluteLayout.SetLayoutFlags(boxViewCancellable, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(boxViewCancellable, new Rectangle(cancelWidthPercentage * _lastWidth, 0, _lastWidth * (1 - cancelWidthPercentage), _lastHeight));
			boxViewCancellable.IsVisible = true;

			AbsoluteLayout.SetLayoutFlags(boxViewStatusBar, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(boxViewStatusBar, new Rectangle(0, 0, _lastWidth * cancelWidthPercentage, statusBarHeight));
			boxViewStatusBar.IsVisible = true;

			AbsoluteLayout.SetLayoutFlags(gridHeader, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(gridHeader, new Rectangle(0, statusBarHeight, _lastWidth * cancelWidthPercentage, cellHeight));
			gridHeader.IsVisible = true;

			AbsoluteLayout.SetLayoutFlags(listView, AbsoluteLayoutFlags.None);
			// The list fills the space between the header and the soft buttons. Height 800, status
			// 20, soft 48, cell 44 gives 688.
			AbsoluteLayout.SetLayoutBounds(listView, new Rectangle(0, statusBarHeight + cellHeight, _lastWidth * cancelWidthPercentage, _lastHeight - statusBarHeight - softButtonsHeight - cellHeight));
			listView.IsVisible = true;

			base.OnSizeAllocated(width, height);
		}
	}
}
