// Stand-in for Xamarin.Forms' Android platform (not usable here): creates the renderer registered for each
// element (a plain default renderer when none is), keeps the element-to-renderer link, measures elements
// through their native views, and shows the application's main page and its modal pages in one root view.
// The host reads the page tree through ShownPages/GetRenderer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.Content;
using Android.Views;
using Xamarin.Forms.Internals;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    public class Platform : INavigation, IPlatform
    {
        static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), null);

        readonly List<Page> _modals = new List<Page>();
        readonly PlatformRenderer _root;

        internal Platform(Context context)
        {
            Context = context;
            _root = new PlatformRenderer(context, this);
        }

        #region Static: renderers

        public static IVisualElementRenderer GetRenderer(VisualElement element) =>
            element == null ? null : (IVisualElementRenderer)element.GetValue(RendererProperty);

        public static void SetRenderer(VisualElement element, IVisualElementRenderer renderer)
        {
            element.SetValue(RendererProperty, renderer);
            element.IsPlatformEnabled = renderer != null;
        }

        /// <summary>Makes the renderer registered for the element (or the default one) and binds it to the element.</summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            IVisualElementRenderer renderer = null;
            Type handlerType = Registrar.Registered.GetHandlerTypeForObject(element);
            if (handlerType != null && typeof(IVisualElementRenderer).IsAssignableFrom(handlerType))
            {
                ConstructorInfo withContext = handlerType.GetConstructor(new[] { typeof(Context) });
                renderer = (IVisualElementRenderer)(withContext != null
                    ? withContext.Invoke(new object[] { context })
                    : Activator.CreateInstance(handlerType));
            }

            if (renderer == null)
                renderer = element is Page ? new PageRenderer(context) : (IVisualElementRenderer)new DefaultRenderer(context);

            renderer.SetElement(element);
            return renderer;
        }

        /// <summary>The element's size as its native view measures it, in Forms units.</summary>
        public static SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            IVisualElementRenderer renderer = GetRenderer(view);
            if (renderer == null)
                return new SizeRequest(Size.Zero, Size.Zero);

            Context context = renderer.View.Context;
            int widthSpec = double.IsPositiveInfinity(widthConstraint)
                ? AView.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified)
                : AView.MeasureSpec.MakeMeasureSpec((int)context.ToPixels(Math.Max(0, widthConstraint)), MeasureSpecMode.AtMost);
            int heightSpec = double.IsPositiveInfinity(heightConstraint)
                ? AView.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified)
                : AView.MeasureSpec.MakeMeasureSpec((int)context.ToPixels(Math.Max(0, heightConstraint)), MeasureSpecMode.AtMost);

            SizeRequest request = renderer.GetDesiredSize(widthSpec, heightSpec);
            return new SizeRequest(
                new Size(context.FromPixels(request.Request.Width), context.FromPixels(request.Request.Height)),
                new Size(context.FromPixels(request.Minimum.Width), context.FromPixels(request.Minimum.Height)));
        }

        SizeRequest IPlatform.GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            GetNativeSize(view, widthConstraint, heightConstraint);

        #endregion

        #region Instance: the pages shown

        public Context Context { get; }

        /// <summary>The application's main page.</summary>
        public Page Page { get; private set; }

        /// <summary>The root native view (the activity's content).</summary>
        public AView View => _root;

        public IReadOnlyList<Page> ModalStack => _modals.AsReadOnly();

        /// <summary>The page on top: the top modal page, or the main page.</summary>
        public Page TopPage => _modals.Count > 0 ? _modals[_modals.Count - 1] : Page;

        /// <summary>
        /// The pages on screen, bottom first, from the top page down through the pages it shows (a navigation
        /// page's current page, a flyout page's detail and, when presented, its flyout).
        /// </summary>
        public IReadOnlyList<Page> ShownPages
        {
            get
            {
                var pages = new List<Page>();
                Collect(TopPage, pages);
                return pages;
            }
        }

        static void Collect(Page page, List<Page> pages)
        {
            if (page == null)
                return;
            pages.Add(page);
            switch (page)
            {
                case NavigationPage navigation:
                    Collect(navigation.CurrentPage, pages);
                    break;
                case FlyoutPage flyout:
                    Collect(flyout.Detail, pages);
                    if (flyout.IsPresented || ((IFlyoutPageController)flyout).ShouldShowSplitMode)
                        Collect(flyout.Flyout, pages);
                    break;
                case IPageContainer<Page> container:
                    Collect(container.CurrentPage, pages);
                    break;
            }
        }

        internal void SetPage(Page page)
        {
            if (Page == page)
                return;

            foreach (Page modal in _modals.ToList())
                RemoveModal(modal);

            if (Page != null)
            {
                IVisualElementRenderer old = GetRenderer(Page);
                if (old != null)
                {
                    _root.RemoveView(old.View);
                    old.Dispose();
                }
                ((IElementController)Page).Platform = null;
            }

            Page = page;
            if (page == null)
                return;

            ((IElementController)page).Platform = this;
            if (page.RealParent is Application application)
                application.NavigationProxy.Inner = this;

            IVisualElementRenderer renderer = GetRenderer(page) ?? CreateRendererWithContext(page, Context);
            _root.AddView(renderer.View, 0);
            _root.LayoutPage(page);
        }

        /// <summary>The back key: the top modal page or the main page handles it; a modal that does not is popped.</summary>
        public bool SendBackButtonPressed()
        {
            if (_modals.Count > 0)
            {
                Page top = _modals[_modals.Count - 1];
                if (top.SendBackButtonPressed())
                    return true;
                PopModalAsync(true);
                return true;
            }
            return Page != null && Page.SendBackButtonPressed();
        }

        void RemoveModal(Page modal)
        {
            _modals.Remove(modal);
            IVisualElementRenderer renderer = GetRenderer(modal);
            if (renderer != null)
            {
                _root.RemoveView(renderer.View);
                renderer.Dispose();
            }
        }

        #endregion

        #region INavigation (modal pages)

        IReadOnlyList<Page> INavigation.NavigationStack => new List<Page>();

        public Task PushModalAsync(Page modal) => PushModalAsync(modal, true);

        /// <summary>
        /// The animated flag is ignored in this stub: the modal page's view is added and laid out
        /// at once and the returned task is already complete, whereas Xamarin.Forms can animate the
        /// modal page in and completes the task only when that presentation has finished.
        /// </summary>
        public Task PushModalAsync(Page modal, bool animated)
        {
            _modals.Add(modal);
            ((IElementController)modal).Platform = this;
            IVisualElementRenderer renderer = GetRenderer(modal) ?? CreateRendererWithContext(modal, Context);
            _root.AddView(renderer.View);
            _root.LayoutPage(modal);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        /// <summary>
        /// The animated flag is ignored here as well: the top modal page's view is removed and its
        /// renderer disposed at once, and the task comes back already completed, unlike
        /// Xamarin.Forms, which can animate the page out before its task completes.
        /// </summary>
        public Task<Page> PopModalAsync(bool animated)
        {
            if (_modals.Count == 0)
                return Task.FromResult<Page>(null);
            Page modal = _modals[_modals.Count - 1];
            RemoveModal(modal);
            return Task.FromResult(modal);
        }

        static Exception NotGlobal(string what) =>
            new InvalidOperationException(what + " is not supported globally on Android, please use a NavigationPage.");

        void INavigation.InsertPageBefore(Page page, Page before) => throw NotGlobal("InsertPageBefore");

        Task<Page> INavigation.PopAsync() => throw NotGlobal("PopAsync");

        Task<Page> INavigation.PopAsync(bool animated) => throw NotGlobal("PopAsync");

        Task INavigation.PopToRootAsync() => throw NotGlobal("PopToRootAsync");

        Task INavigation.PopToRootAsync(bool animated) => throw NotGlobal("PopToRootAsync");

        Task INavigation.PushAsync(Page root) => throw NotGlobal("PushAsync");

        Task INavigation.PushAsync(Page root, bool animated) => throw NotGlobal("PushAsync");

        void INavigation.RemovePage(Page page) => throw NotGlobal("RemovePage");

        #endregion

        /// <summary>The activity's content: the main page's view with the modal pages' views above it, all full size.</summary>
        sealed class PlatformRenderer : ViewGroup
        {
            readonly Platform _platform;

            public PlatformRenderer(Context context, Platform platform) : base(context)
            {
                _platform = platform;
            }

            protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
            {
                SetMeasuredDimension(GetDefaultSize(0, widthMeasureSpec), GetDefaultSize(0, heightMeasureSpec));
            }

            protected override void OnLayout(bool changed, int l, int t, int r, int b)
            {
                if (_platform.Page != null)
                    LayoutPage(_platform.Page);
                foreach (Page modal in _platform._modals)
                    LayoutPage(modal);
            }

            /// <summary>Lays the page out over the whole root (once the root has a size).</summary>
            public void LayoutPage(Page page)
            {
                if (Width <= 0 || Height <= 0)
                    return;
                page.Layout(new Rectangle(0, 0, Context.FromPixels(Width), Context.FromPixels(Height)));
                GetRenderer(page)?.UpdateLayout();
            }
        }
    }
}
