/*
 * Hosts the view of a Xamarin.Forms ViewCell as the child of a native Android ViewGroup. The
 * constructor posts an action to the main looper that creates the cell's renderer and adds its
 * native view. Each layout pass posts another action that converts the pixel bounds into Forms
 * units and lays the Forms view out inside them. Update points the same cell at a new binding
 * context and forces its layout again.
 */
namespace BrineVio.Droid.Renderers.GridCollectionView
{
    using Android.Content;
    using Android.OS;
    using Android.Views;
    using MvvmCross;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;
    using ContextExtensions = Xamarin.Forms.Platform.Android.ContextExtensions;
    using View = Android.Views.View;

    [Preserve(AllMembers = true)]
    public class GridCollectionViewCellContainer : ViewGroup, INativeElementView
    {
        private readonly bool _useDynamicHeight;
        private readonly float _density = Android.App.Application.Context.Resources.DisplayMetrics.Density;
        private readonly ViewCell _fastCell;
        private readonly View _parent;
        private readonly double _initialWidth;
        private readonly double _initialHeight;
        private IVisualElementRenderer _renderer;

        public GridCollectionViewCellContainer(Context context, ViewCell fastCell, View parent, double width, double height)
            : base(context)
        {
            _fastCell = fastCell;
            _parent = parent;
            _initialWidth = width;
            _initialHeight = height;

            // The renderer is created in a posted action, so _renderer is null and the container has
            // no child until that action runs. Actions on the same looper run in the order they
            // were posted.
            using (var handler = new Handler(Looper.MainLooper))
            {
                handler.Post(new System.Action(() =>
                {
                    _renderer = Platform.CreateRendererWithContext(fastCell.View, context);
                    Xamarin.Forms.Platform.Android.Platform.SetRenderer(fastCell.View, _renderer);
                    AddView(_renderer.View);
                }));
            }
        }

        /// <summary>
        /// Returns the hosted cell, so Forms can find the element behind this native view.
        /// </summary>
        public Element Element => _fastCell;

        public void Update(object bindingContext)
        {
            _fastCell.BindingContext = bindingContext;
            var layout = _fastCell.View as Layout;
            // ForceLayout runs only when the cell's view is a Layout. Other views just get the new
            // binding context.
            layout?.ForceLayout();
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // This action is queued behind the one posted by the constructor, so _renderer is
            // already set when it runs.
            using (var handler = new Handler(Looper.MainLooper))
            {
                handler.Post(new System.Action(() =>
                {
                    // FromPixels divides by the display density: 300 px at density 2 gives 150
                    // units.
                    var width = Context.FromPixels(r - l);
                    var height = Context.FromPixels(b - t);
                    Xamarin.Forms.Layout.LayoutChildIntoBoundingRegion(_renderer.Element, new Rectangle(0, 0, width, height));
                    _renderer.UpdateLayout();
                }));
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The specs are passed straight to SetMeasuredDimension, and child views are not
            // measured here.
            SetMeasuredDimension(widthMeasureSpec, heightMeasureSpec);
        }
    }
}
