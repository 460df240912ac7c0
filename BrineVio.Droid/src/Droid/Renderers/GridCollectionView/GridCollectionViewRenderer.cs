/*
 * Renders the Forms GridCollectionView on Android as a RecyclerView with a GridLayoutManager. The
 * RecyclerView is inflated from a layout resource chosen by the element's orientation. The span
 * count is the view's width in dp divided by ItemWidth, and it is recomputed on each size change.
 * The recycler view, layout manager and adapter are built together for a new element and dropped
 * together on an element change, a rotation or disposal. Between rebuilds, only ItemsSource
 * changes are forwarded to the adapter.
 */
using System;

[assembly: Xamarin.Forms.ExportRenderer(typeof(BrineVio.Core.Views.GridCollectionView), typeof(BrineVio.Droid.Renderers.GridCollectionView.GridCollectionViewRenderer))]

namespace BrineVio.Droid.Renderers.GridCollectionView
{
    using System.Collections;
    using System.ComponentModel;
    using Android.Content;
    using Android.Content.Res;
    using Android.Views;
    using AndroidX.RecyclerView.Widget;
    using MvvmCross;
    using BrineVio.Core.Views;
    using Seldenor.FormsKit.Android;
    using Xamarin.Forms.Platform.Android;
    using FormsGridCollectionView = BrineVio.Core.Views.GridCollectionView;

    [Preserve(AllMembers = true)]
    public class GridCollectionViewRenderer : ViewRenderer<FormsGridCollectionView, RecyclerView>
    {
        private Orientation _orientation;
        private FormsRecyclerViewAdapter _adapter;
        private GridLayoutManager _layoutManager;
        private RecyclerView _recyclerView;
        private bool _isDisposed;

        public GridCollectionViewRenderer(Context context)
            : base(context)
        {
        }

        /// <summary>
        /// The pixel width goes through PxToDp, is divided by ItemWidth and truncated, with a floor
        /// of 1. If PxToDp gives 360 and ItemWidth is 100, there are 3 spans. An ItemWidth of 400
        /// gives 0, which is raised to 1. Before the first layout (Width 0), or with no element,
        /// the result is 1.
        /// </summary>
        private int DesiredSpanCount => Width == 0 || Element == null
            ? 1
            : Math.Max(1, (int) (Width.PxToDp(Context) / Element.ItemWidth));

        protected override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // Passing the same element as both old and new makes OnElementChanged destroy the
            // recycler view and rebuild it for the new orientation.
            if (newConfig.Orientation != _orientation)
                // Configuration change when a device rotates, etc.
                OnElementChanged(new ElementChangedEventArgs<FormsGridCollectionView>(Element, Element));
        }

        protected override void OnElementChanged(ElementChangedEventArgs<FormsGridCollectionView> e)
        {
            base.OnElementChanged(e);

            // Old references are cleared before the new element builds fresh ones, so the three
            // fields never mix two builds.
            if (e.OldElement != null)
                Destroy();

            if (e.NewElement != null)
            {
                CreateRecyclerView();
                SetNativeControl(_recyclerView);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // ItemsSource must be an ICollection or null, because this cast throws on anything
            // else. Of the element's properties, this handler forwards only ItemsSource.
            if (e.PropertyName == "ItemsSource")
                _adapter.Items = (ICollection) Element.ItemsSource;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // With no element, the specs are passed through unchanged.
            if (Element == null)
            {
                SetMeasuredDimension(widthMeasureSpec, heightMeasureSpec);
                return;
            }

            var width = MeasureSpec.GetSize(widthMeasureSpec);
            // Height is left unbounded so the element reports its full content height for the
            // given width.
            var size = Element.Measure(Context.FromPixels(width), double.PositiveInfinity,
                Xamarin.Forms.MeasureFlags.IncludeMargins);
            // Once the view has a nonzero Height, that height is kept. Before then, the element's
            // requested height is used, converted to pixels.
            var height = Height > 0 ? Height : (int) Context.ToPixels(size.Request.Height);
            SetMeasuredDimension(width, height);
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            // The layout manager exists only after CreateRecyclerView, so size changes before that
            // are ignored.
            if (_layoutManager != null)
                _layoutManager.SpanCount = DesiredSpanCount;
        }

        private void CreateRecyclerView()
        {
            // The orientation the recycler view is made for, so only a rotation makes it anew.
            _orientation = Resources.Configuration.Orientation;
            int resource;
            // Only Vertical and Horizontal are mapped. Any other value throws, so such an element
            // cannot be rendered.
            switch (Element.Orientation)
            {
                case Xamarin.Forms.StackOrientation.Vertical:
                    resource = Resource.Layout.GridViewVerticalRecyclerView;
                    break;
                case Xamarin.Forms.StackOrientation.Horizontal:
                    resource = Resource.Layout.GridViewHorizontalRecyclerView;
                    break;
                default:
                    throw new InvalidOperationException($"Orientation {Element.Orientation} is not supported.");
            }

            _recyclerView = (RecyclerView) LayoutInflater.From(Context).Inflate(resource, null);

            // One spacing serves both axes: the larger of RowSpacing and ColumnSpacing, converted
            // to pixels. For example, RowSpacing 4 and ColumnSpacing 8 give 8 units, which is 16
            // px at density 2.
            double itemSpacing = Math.Max(Element.RowSpacing, Element.ColumnSpacing);
            _recyclerView.AddItemDecoration(
                new GridCollectionSpacingItemDecoration(
                    (int) Context.ToPixels(itemSpacing), GridCollectionSpacingItemDecoration.DisplayMode.Grid));

            // The layout manager scrolls in the element's orientation, as the layout resource above.
            _layoutManager = new GridLayoutManager(Context, DesiredSpanCount,
                Element.Orientation == Xamarin.Forms.StackOrientation.Horizontal ? LinearLayoutManager.Horizontal : LinearLayoutManager.Vertical, false);
            _recyclerView.SetLayoutManager(_layoutManager);

            var padding = Element.Padding;
            _recyclerView.SetPadding((int) Context.ToPixels(padding.Left), (int) Context.ToPixels(padding.Top),
                (int) Context.ToPixels(padding.Right), (int) Context.ToPixels(padding.Bottom));
            // Turning off clip-to-padding lets items scroll into the padding area instead of being
            // cut off at its edge.
            _recyclerView.SetClipToPadding(false);

            // A null item animator turns off the add, remove and change animations.
            _recyclerView.SetItemAnimator(null);
            _recyclerView.HasFixedSize = true;
            _recyclerView.DrawingCacheEnabled = true;
            _recyclerView.DrawingCacheQuality = DrawingCacheQuality.Low;

            // SelectionEnabled is copied only here, so later changes to it take effect only after
            // a rebuild.
            _adapter = new FormsRecyclerViewAdapter((ICollection) Element.ItemsSource, _recyclerView, Element)
            {
                SelectionEnabled = Element.SelectionEnabled
            };

            _recyclerView.SetAdapter(_adapter);
        }

        protected override void Dispose(bool disposing)
        {
            // This guard makes repeated Dispose calls do nothing.
            if (_isDisposed)
                return;

            if (disposing)
                Destroy();

            _isDisposed = true;

            base.Dispose(disposing);
        }

        private void Destroy()
        {
            // Only the references are cleared here. The native views are left attached.
            _recyclerView = null;
            _layoutManager = null;
            _adapter = null;
        }
    }
}
