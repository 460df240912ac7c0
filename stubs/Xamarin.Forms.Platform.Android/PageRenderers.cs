// Stand-in for Xamarin.Forms' Android page renderers (not usable here): a page appears when its view is
// attached to the window and disappears when it is detached (see VisualElementRenderer); a NavigationPage shows
// its current page below an AndroidX Toolbar (title, title view, up button, toolbar items); a FlyoutPage shows its
// detail and, when presented, its flyout above it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.AppCompat.Widget;
using Xamarin.Forms.Platform.Android.AppCompat;
using AColor = Android.Graphics.Color;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// PageRenderer lays a page out again when the Android layout differs from its Forms size by
    /// more than one pixel. NavigationPageRenderer swaps the current page's native view in under
    /// the toolbar, rebuilds the toolbar from that page, and gives Forms a ContainerArea below a 56
    /// dp bar. FlyoutPageRenderer adds the detail's view at index 0 and the flyout's view last,
    /// disposing the renderers of pages it replaces. It sets the flyout width to the smaller of 320
    /// dp and 80% of the width (360 dp gives 288 dp), and places the detail beside the flyout only
    /// in split mode.
    /// </summary>
    public class PageRenderer : VisualElementRenderer<Page>
    {
        public PageRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// A page whose view is laid out by an Android layout (not from the page's Forms bounds, as a page shown
        /// over the window is) fills its view.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            Page page = Element;
            if (page != null && (Math.Abs(Context.ToPixels(page.Width) - (r - l)) > 1 || Math.Abs(Context.ToPixels(page.Height) - (b - t)) > 1))
                page.Layout(new Rectangle(Context.FromPixels(l), Context.FromPixels(t), Context.FromPixels(r - l), Context.FromPixels(b - t)));
            base.OnLayout(changed, l, t, r, b);
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class NavigationPageRenderer : VisualElementRenderer<NavigationPage>, AView.IOnClickListener
    {
        const int BarHeightDp = 56;

        Toolbar _toolbar;
        ListHeaderContainer _titleView;
        Page _current;
        INotifyCollectionChanged _toolbarItems;

        public NavigationPageRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        /// <summary>The app bar of this navigation page.</summary>
        public Toolbar Toolbar => _toolbar;

        protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
                e.OldElement.ChildRemoved -= HandleChildRemoved;

            if (e.NewElement == null)
                return;

            if (_toolbar == null)
            {
                _toolbar = CreateToolbar();
                _toolbar.SetNavigationOnClickListener(this);
                _toolbar.MenuItemClick += HandleMenuItemClick;
                AddView(_toolbar);
            }

            e.NewElement.ChildRemoved += HandleChildRemoved;
            UpdateBarColors();
            ShowPage(Element.CurrentPage);
        }

        Toolbar CreateToolbar()
        {
            int resource = FormsAppCompatActivity.ToolbarResource;
            if (resource != 0)
            {
                try
                {
                    if (LayoutInflater.From(Context).Inflate(resource, null) is Toolbar inflated)
                        return inflated;
                }
                catch (Resources.NotFoundException)
                {
                    // No layout under that id: the plain toolbar below stands in.
                }
            }
            return new Toolbar(Context);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == NavigationPage.CurrentPageProperty.PropertyName)
                ShowPage(Element.CurrentPage);
            else if (e.PropertyName == NavigationPage.BarBackgroundColorProperty.PropertyName || e.PropertyName == NavigationPage.BarTextColorProperty.PropertyName)
                UpdateBarColors();
        }

        void ShowPage(Page page)
        {
            if (_current == page)
                return;

            if (_current != null)
            {
                _current.PropertyChanged -= HandleCurrentPagePropertyChanged;
                if (_toolbarItems != null)
                    _toolbarItems.CollectionChanged -= HandleToolbarItemsChanged;
                _toolbarItems = null;
                IVisualElementRenderer oldRenderer = Platform.GetRenderer(_current);
                if (oldRenderer != null && oldRenderer.View.Parent == this)
                    RemoveView(oldRenderer.View);
            }

            _current = page;
            if (page == null)
                return;

            page.PropertyChanged += HandleCurrentPagePropertyChanged;
            _toolbarItems = page.ToolbarItems as INotifyCollectionChanged;
            if (_toolbarItems != null)
                _toolbarItems.CollectionChanged += HandleToolbarItemsChanged;

            IVisualElementRenderer renderer = Platform.GetRenderer(page) ?? Platform.CreateRendererWithContext(page, Context);
            renderer.View.RemoveFromParent();
            // The page goes below the toolbar.
            AddView(renderer.View, 0);
            UpdateToolbar();
            if (Width > 0 && Height > 0)
                LayoutContent(Width, Height);
        }

        void HandleChildRemoved(object sender, ElementEventArgs e)
        {
            if (e.Element is Page page && page != _current)
                Platform.GetRenderer(page)?.Dispose();
        }

        void HandleCurrentPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Page.TitleProperty.PropertyName || e.PropertyName == NavigationPage.HasNavigationBarProperty.PropertyName
                || e.PropertyName == NavigationPage.HasBackButtonProperty.PropertyName || e.PropertyName == NavigationPage.TitleViewProperty.PropertyName)
                UpdateToolbar();
        }

        void HandleToolbarItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => UpdateToolbar();

        void UpdateBarColors()
        {
            if (!Element.BarBackgroundColor.IsDefault)
                _toolbar.SetBackgroundColor(Element.BarBackgroundColor.ToAndroid());
            if (!Element.BarTextColor.IsDefault)
                _toolbar.SetTitleTextColor(Element.BarTextColor.ToAndroid());
        }

        /// <summary>The toolbar shows the current page's title, the up button and the page's toolbar items.</summary>
        void UpdateToolbar()
        {
            if (_current == null)
                return;

            bool hasBar = NavigationPage.GetHasNavigationBar(_current);
            _toolbar.Visibility = hasBar ? ViewStates.Visible : ViewStates.Gone;
            _toolbar.Title = _current.Title;
            UpdateTitleView(NavigationPage.GetTitleView(_current));

            bool up = Element.StackDepth > 1 ? NavigationPage.GetHasBackButton(_current) : Element.Parent is FlyoutPage;
            // The up button here is a transparent drawable, so it can be tapped but shows nothing.
            // Xamarin.Forms draws a back arrow or the flyout's icon there.
            _toolbar.NavigationIcon = up ? new ColorDrawable(new AColor(0, 0, 0, 0)) : null;

            IMenu menu = _toolbar.Menu;
            menu.Clear();
            List<ToolbarItem> items = ToolbarItemsOf(_current);
            for (int i = 0; i < items.Count; i++)
            {
                // Items appear as text with their enabled state only: no icons, and secondary
                // items are just sorted last. Xamarin.Forms shows primary items as icons on the
                // bar and puts secondary items in the overflow menu.
                IMenuItem menuItem = menu.Add(0, i, i, items[i].Text ?? string.Empty);
                menuItem.SetEnabled(items[i].IsEnabled);
            }

            if (Width > 0 && Height > 0)
                LayoutContent(Width, Height);
        }

        /// <summary>A page's title view sits in the app bar after the title, taking the bar's free width.</summary>
        void UpdateTitleView(View titleView)
        {
            if (_titleView?.Renderer.Element == titleView)
                return;
            if (_titleView != null)
                _toolbar.RemoveView(_titleView);
            _titleView = null;
            if (titleView == null)
                return;
            IVisualElementRenderer renderer = Platform.GetRenderer(titleView) ?? Platform.CreateRendererWithContext(titleView, Context);
            renderer.View.RemoveFromParent();
            _titleView = new ListHeaderContainer(Context, renderer);
            _toolbar.AddView(_titleView, 2, new global::Android.Widget.LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, 1f));
        }

        static List<ToolbarItem> ToolbarItemsOf(Page page) =>
            page.ToolbarItems.OrderBy(i => i.Order == ToolbarItemOrder.Secondary ? 1 : 0).ThenBy(i => i.Priority).ToList();

        void HandleMenuItemClick(object sender, Toolbar.MenuItemClickEventArgs e)
        {
            if (_current == null)
                return;
            List<ToolbarItem> items = ToolbarItemsOf(_current);
            int index = e.Item.ItemId;
            if (index >= 0 && index < items.Count && items[index].IsEnabled)
                ((IMenuItemController)items[index]).Activate();
        }

        /// <summary>The toolbar's up button: goes back one page, or opens/closes the flyout at the root.</summary>
        public void OnClick(AView v)
        {
            if (Element == null)
                return;
            if (Element.StackDepth > 1)
                Element.PopAsync();
            else if (Element.Parent is FlyoutPage flyoutPage)
                flyoutPage.IsPresented = !flyoutPage.IsPresented;
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            LayoutContent(r - l, b - t);
            base.OnLayout(changed, l, t, r, b);
        }

        void LayoutContent(int width, int height)
        {
            int bar = _toolbar.Visibility == ViewStates.Gone ? 0 : (int)Context.ToPixels(BarHeightDp);
            _toolbar.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(bar, MeasureSpecMode.Exactly));
            _toolbar.Layout(0, 0, width, bar);

            // Forms lays the pages out below the bar.
            ((IPageController)Element).ContainerArea = new Rectangle(0, Context.FromPixels(bar), Context.FromPixels(width), Context.FromPixels(height - bar));
            if (_current != null)
                Platform.GetRenderer(_current)?.UpdateLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Element != null)
                {
                    Element.ChildRemoved -= HandleChildRemoved;
                    foreach (Page page in ((INavigationPageController)Element).Pages)
                        Platform.GetRenderer(page)?.Dispose();
                }
                if (_current != null)
                    _current.PropertyChanged -= HandleCurrentPagePropertyChanged;
                if (_toolbarItems != null)
                    _toolbarItems.CollectionChanged -= HandleToolbarItemsChanged;
                if (_toolbar != null)
                    _toolbar.MenuItemClick -= HandleMenuItemClick;
            }
            base.Dispose(disposing);
        }
    }

    public class FlyoutPageRenderer : VisualElementRenderer<FlyoutPage>
    {
        const double FlyoutWidthDp = 320;

        Page _flyout;
        Page _detail;

        public FlyoutPageRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        IFlyoutPageController Controller => Element;

        protected override void OnElementChanged(ElementChangedEventArgs<FlyoutPage> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null)
                return;

            Controller.UpdateFlyoutLayoutBehavior();
            UpdatePages();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == nameof(FlyoutPage.Flyout) || e.PropertyName == nameof(FlyoutPage.Detail)
                || e.PropertyName == FlyoutPage.IsPresentedProperty.PropertyName || e.PropertyName == "ShouldShowSplitMode")
                UpdatePages();
        }

        void UpdatePages()
        {
            _detail = Swap(_detail, Element.Detail, 0);
            _flyout = Swap(_flyout, Element.Flyout, -1);

            // The flyout stays attached (it appears with the page) and is shown while presented or split.
            IVisualElementRenderer flyout = _flyout == null ? null : Platform.GetRenderer(_flyout);
            if (flyout != null)
                flyout.View.Visibility = Element.IsPresented || Controller.ShouldShowSplitMode ? ViewStates.Visible : ViewStates.Gone;

            if (Width > 0 && Height > 0)
                LayoutContent(Width, Height);
        }

        Page Swap(Page old, Page now, int index)
        {
            if (old == now)
                return now;
            if (old != null)
                Platform.GetRenderer(old)?.Dispose();
            if (now != null)
            {
                IVisualElementRenderer renderer = Platform.GetRenderer(now) ?? Platform.CreateRendererWithContext(now, Context);
                renderer.View.RemoveFromParent();
                AddView(renderer.View, index);
            }
            return now;
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            LayoutContent(r - l, b - t);
            base.OnLayout(changed, l, t, r, b);
        }

        void LayoutContent(int width, int height)
        {
            double w = Context.FromPixels(width);
            double h = Context.FromPixels(height);
            double flyoutWidth = Math.Min(FlyoutWidthDp, w * 0.8);
            bool split = Controller.ShouldShowSplitMode;

            Controller.CanChangeIsPresented = !split;
            Controller.FlyoutBounds = new Rectangle(0, 0, flyoutWidth, h);
            Controller.DetailBounds = split ? new Rectangle(flyoutWidth, 0, w - flyoutWidth, h) : new Rectangle(0, 0, w, h);
            Element.ForceLayout();

            if (_detail != null)
                Platform.GetRenderer(_detail)?.UpdateLayout();
            if (_flyout != null)
                Platform.GetRenderer(_flyout)?.UpdateLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_detail != null)
                    Platform.GetRenderer(_detail)?.Dispose();
                if (_flyout != null)
                    Platform.GetRenderer(_flyout)?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
