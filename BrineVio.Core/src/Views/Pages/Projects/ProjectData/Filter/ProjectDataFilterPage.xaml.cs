/*
 * Shows a filter list as a popup side panel. Each tapped row is deselected and passed to the view
 * model's item-selected command. On each new size, the page lays out three views in absolute
 * points: a box view on the left, a status-bar strip and the list on the right.
 */
using Rg.Plugins.Popup.Pages;
using Seldenor.FormsKit;
using BrineVio.Core.ViewModels;
using BrineVio.Core.ViewModels.Projects.ProjectData.Filter;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineVio.Core.Views.Pages.Projects.ProjectData.Filter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectDataFilterPage : MvxPopupPage<ProjectDataFilterViewModel>
    {
        /// <summary>
        /// These hold the last applied size, so the layout is only recomputed when the size
        /// changes.
        /// </summary>
        private double _lastWidth;
        private double _lastHeight;

        public ProjectDataFilterPage()
        {
            InitializeComponent();
        }

        private void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem below raises this event again with null, and this return ends
            // that second call.
            if (e.SelectedItem is null)
            {
                return;
            }

            // deselect
            object item = e.SelectedItem;
            ((ListView)sender).SelectedItem = null;

            // proccess
            if (item != null)
            {
                // The item was captured before deselecting, so the command still gets the tapped
                // row.
                ViewModel.ItemSelectedCommand.Execute(item);
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Layout is skipped while the size is not yet known (zero or negative).
            if (width <= 0 || height <= 0)
            {
                return;
            }

            if (_lastWidth == width && _lastHeight == height)
            {
                return;
            }

            _lastWidth = width;
            _lastHeight = height;

            // The ratio is the panel's share of the width. For example, a tablet at width 800
            // gives a 400-wide panel starting at x 400.
            double ratio = this.IsPhone() || width < 600 ? 0.65 : 0.5;
            double statusBarHeight = ViewModel.DeviceInfoAdapter.StatusBarHeightInPoints;
            double softButtonsHeight = ViewModel.DeviceInfoAdapter.SoftButtonsBarHeightInPoints;

            AbsoluteLayout.SetLayoutFlags(boxViewCancellable, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(boxViewCancellable, new Rectangle(0, 0, _lastWidth * (1 - ratio), _lastHeight));
            boxViewCancellable.IsVisible = true;

            AbsoluteLayout.SetLayoutFlags(boxViewStatusBar, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(boxViewStatusBar, new Rectangle(_lastWidth * (1 - ratio), 0, _lastWidth * ratio, statusBarHeight));
            boxViewStatusBar.IsVisible = true;

            AbsoluteLayout.SetLayoutFlags(listView, AbsoluteLayoutFlags.None);
            // The list fills the space between the status strip and the soft buttons. For example,
            // height 800, status 24 and soft buttons 48 give a list height of 728.
            AbsoluteLayout.SetLayoutBounds(listView, new Rectangle(_lastWidth * (1 - ratio), statusBarHeight, _lastWidth * ratio, _lastHeight - statusBarHeight - softButtonsHeight));
            listView.IsVisible = true;

            base.OnSizeAllocated(width, height);
        }
    }
}
