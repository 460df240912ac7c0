/*
 * Lays out a popup anchored to the bottom of the screen as three views placed in absolute
 * coordinates: an upper view filling the space above, a main view taking a proportion of the
 * height from the bottom, and a toolbar sitting just above the main view. Layout runs from each
 * size allocation and is skipped when the size is unchanged or not positive. Subclasses supply the
 * views, the device insets and the height proportion, and LastWidth/LastHeight record the size
 * last laid out.
 */
using BrineVio.Core.Adapters;
using BrineVio.Core.Models.Device;
using Seldenor.FormsKit;
using Xamarin.Forms;

namespace BrineVio.Core.Views
{
    public abstract class MvxBottomPopupPageBase<TViewModel> : MvxPopupPage<TViewModel>
        where TViewModel : class, MvvmCross.ViewModels.IMvxViewModel
    {
        protected readonly double _toolbarHeight;

        protected abstract IDeviceInfoAdapter DeviceInfoAdapter { get; }
        protected abstract View ViewCancellable { get; }
        protected abstract View MainView { get; }
        protected abstract View ToolbarView { get; }

        protected abstract double GetLayoutProportionalHeight(double height);

        protected double LastWidth { get; private set; }
        protected double LastHeight { get; private set; }

        protected MvxBottomPopupPageBase()
        {
            // The application resource "sizeButtonIcon" must hold a double, or the unboxing cast
            // throws when the page is constructed.
            _toolbarHeight = (double)Application.Current.Resources["sizeButtonIcon"];
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // forceLayout is false here, so repeated allocations of the same size do no work.
            LayoutChildren(width, height, false);

            base.OnSizeAllocated(width, height);
        }

        /// <summary>
        /// forceLayout lets a subclass re-run the layout at an unchanged size; the return value
        /// tells whether bounds were applied.
        /// </summary>
        protected virtual bool LayoutChildren(double width, double height, bool forceLayout)
        {
            if (!ShouldLayout(width, height) && !forceLayout)
                return false;

            // Recorded before positioning so that ShouldLayout rejects the next call with the same
            // size.
            LastWidth = width;
            LastHeight = height;

            // Example: height 800 and proportion 0.6 put the main view's top at y=320 with height
            // 480 minus the inset, the upper view from 0 to 320, and the toolbar's top at 320
            // minus the toolbar height.
            var layoutProportionalHeight = GetLayoutProportionalHeight(height);

            double topPadding = DeviceInfoAdapter.StatusBarHeightInPoints;
            double bottomPadding = DeviceInfoAdapter.SoftButtonsBarHeightInPoints;
            double rightPadding = DeviceInfoAdapter.SoftButtonsBarWidthInPoints;

            // The top inset only applies on iOS 11 or newer, and the bottom and right insets only
            // on Android Lollipop or newer; otherwise they are zero.
            if (!DeviceInfoAdapter.OSInfo.Is_iOS11_OrNewer())
                topPadding = 0;

            if (!DeviceInfoAdapter.OSInfo.IsAndroidLollipopOrNewer())
            {
                bottomPadding = 0;
                rightPadding = 0;
            }

            AbsoluteLayout.SetLayoutFlags(ViewCancellable, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(ViewCancellable,
                new Rectangle(0, 0, width - rightPadding, LastHeight * (1.0 - layoutProportionalHeight)));

            ViewCancellable.IsVisible = true;

            AbsoluteLayout.SetLayoutFlags(MainView, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(MainView, new Rectangle(0,
                LastHeight * (1.0 - layoutProportionalHeight),
                width - rightPadding,
                (LastHeight * layoutProportionalHeight) - this.OnPlatform(topPadding, bottomPadding)));

            MainView.IsVisible = true;

            AbsoluteLayout.SetLayoutFlags(ToolbarView, AbsoluteLayoutFlags.None);
            // The toolbar is shifted up by its own height from the main view's top, so it covers
            // the lower edge of the upper view.
            AbsoluteLayout.SetLayoutBounds(ToolbarView, new Rectangle(0,
                LastHeight * (1.0 - layoutProportionalHeight) - _toolbarHeight,
                width - rightPadding,
                _toolbarHeight));

            ToolbarView.IsVisible = true;

            return true;
        }

        protected bool ShouldLayout(double width, double height)
        {
            if (width <= 0 || height <= 0)
                return false;

            if (LastWidth == width && LastHeight == height)
                return false;

            return true;
        }
    }
}
