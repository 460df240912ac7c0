// Stand-in for Xamarin.Forms' Android ListView and cell renderers (not usable here): the ListView is an Android
// ListView inside a SwipeRefreshLayout, fed by an adapter over the list's templated cells; each cell's view
// comes from the cell renderer registered for it (ViewCellRenderer renders the cell's Forms view); the list's
// header view is the native list's header row. Row taps
// and pull-to-refresh go back to the element; its ScrollTo scrolls the native list. A long press on a row whose cell
// has context actions shows their texts (Android shows them in a contextual action bar; here as a list dialog) and
// the one picked is activated.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Xamarin.Forms.Internals;
using AListView = Android.Widget.ListView;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Rows come from ListViewAdapter, whose GetView asks CellRenderer.RendererFor for a renderer.
    /// That is the one stored on the cell as an attached property, else the registered one, else
    /// this base class. GetCell then records the native view on the cell. ViewCellRenderer hands
    /// back the cell's existing CellContainer when there is one. CellContainer takes its height
    /// from the cell's Height, then the list's RowHeight when rows are even, then the Forms
    /// measurement, then the native view's own measure. ListViewRenderer puts the native list in a
    /// SwipeRefreshLayout and subtracts the header row count from tapped positions before passing
    /// them to the adapter.
    /// </summary>
    public class CellRenderer : IRegisterable
    {
        static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("AndroidCellRenderer", typeof(CellRenderer), typeof(Cell), null);
        static readonly BindableProperty NativeViewProperty = BindableProperty.CreateAttached("AndroidCellView", typeof(AView), typeof(Cell), null);

        /// <summary>The native view made for the cell, if any.</summary>
        public static AView GetNativeView(Cell cell) => (AView)cell.GetValue(NativeViewProperty);

        public AView GetCell(Cell item, AView convertView, ViewGroup parent, Context context)
        {
            Cell = item;
            item.SetValue(RendererProperty, this);
            item.PropertyChanged -= HandlePropertyChanged;
            item.PropertyChanged += HandlePropertyChanged;

            // convertView is passed on but never reused in this stub; Xamarin.Forms' cell
            // renderers recycle the convertView that Android hands them.
            AView view = GetCellCore(item, convertView, parent, context);
            item.SetValue(NativeViewProperty, view);
            return view;
        }

        protected Cell Cell { get; private set; }

        protected virtual AView GetCellCore(Cell item, AView convertView, ViewGroup parent, Context context)
        {
            var text = new TextView(context) { Text = item.ToString() };
            return new CellContainer(context, item, text);
        }

        protected virtual void OnCellPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        void HandlePropertyChanged(object sender, PropertyChangedEventArgs e) => OnCellPropertyChanged(sender, e);

        internal static CellRenderer RendererFor(Cell cell)
        {
            var renderer = (CellRenderer)cell.GetValue(RendererProperty);
            return renderer ?? Registrar.Registered.GetHandlerForObject<CellRenderer>(cell) ?? new CellRenderer();
        }
    }

    public class ViewCellRenderer : CellRenderer
    {
        protected override AView GetCellCore(Cell item, AView convertView, ViewGroup parent, Context context)
        {
            var cell = (ViewCell)item;
            View view = cell.View;
            if (view == null)
                return new CellContainer(context, item, (AView)null);

            // A cell keeps its renderer while the list lives, so the list shows the same native view again.
            if (Platform.GetRenderer(view) is IVisualElementRenderer existing && existing.View.Parent is CellContainer container && container.Element == item)
                return container;

            IVisualElementRenderer renderer = Platform.CreateRendererWithContext(view, context);
            return new CellContainer(context, item, renderer);
        }
    }

    /// <summary>The native row of a cell: lays the cell's Forms view out at the row's width.</summary>
    public sealed class CellContainer : ViewGroup, INativeElementView
    {
        readonly Cell _cell;
        readonly IVisualElementRenderer _renderer;
        readonly AView _view;

        internal CellContainer(Context context, Cell cell, AView view) : base(context)
        {
            _cell = cell;
            _view = view;
            if (view != null)
                AddView(view);
        }

        internal CellContainer(Context context, Cell cell, IVisualElementRenderer renderer) : this(context, cell, renderer.View)
        {
            _renderer = renderer;
        }

        public Element Element => _cell;

        public IVisualElementRenderer Renderer => _renderer;

        double RowHeight(double widthDp)
        {
            if (_cell.Height > 0)
                return _cell.Height;
            if (_cell.Parent is ListView list && !list.HasUnevenRows && list.RowHeight > 0)
                return list.RowHeight;
            if (_renderer != null)
                return _renderer.Element.Measure(widthDp, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request.Height;
            return -1;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int width = MeasureSpec.GetSize(widthMeasureSpec);
            if (MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Unspecified)
                width = Resources.DisplayMetrics.WidthPixels;

            double height = RowHeight(Context.FromPixels(width));
            int heightPx;
            if (height >= 0)
            {
                heightPx = (int)Context.ToPixels(height);
            }
            else
            {
                _view?.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                heightPx = _view?.MeasuredHeight ?? 0;
            }
            SetMeasuredDimension(width, heightPx);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if (_renderer != null)
            {
                Xamarin.Forms.Layout.LayoutChildIntoBoundingRegion(_renderer.Element, new Rectangle(0, 0, Context.FromPixels(r - l), Context.FromPixels(b - t)));
                _renderer.UpdateLayout();
            }
            else if (_view != null)
            {
                _view.Measure(MeasureSpec.MakeMeasureSpec(r - l, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(b - t, MeasureSpecMode.Exactly));
                _view.Layout(0, 0, r - l, b - t);
            }
        }
    }

    /// <summary>
    /// The native view of a Forms view placed in a native layout (a list's header, a page's title view in
    /// the app bar): lays the Forms view out at the width it is given, at its own height unless the height is fixed.
    /// </summary>
    sealed class ListHeaderContainer : ViewGroup
    {
        public ListHeaderContainer(Context context, IVisualElementRenderer renderer) : base(context)
        {
            Renderer = renderer;
            AddView(renderer.View);
        }

        public IVisualElementRenderer Renderer { get; }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int width = MeasureSpec.GetSize(widthMeasureSpec);
            int height = MeasureSpec.GetMode(heightMeasureSpec) == MeasureSpecMode.Exactly ? MeasureSpec.GetSize(heightMeasureSpec)
                : (int)Context.ToPixels(Renderer.Element.Measure(Context.FromPixels(width), double.PositiveInfinity, MeasureFlags.IncludeMargins).Request.Height);
            SetMeasuredDimension(width, height);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            Xamarin.Forms.Layout.LayoutChildIntoBoundingRegion(Renderer.Element, new Rectangle(0, 0, Context.FromPixels(r - l), Context.FromPixels(b - t)));
            Renderer.UpdateLayout();
        }
    }

    public class ListViewRenderer : ViewRenderer<ListView, AListView>
    {
        SwipeRefreshLayout _refresh;
        ListViewAdapter _adapter;
        ListHeaderContainer _header;

        public ListViewRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);

            if (_adapter != null)
            {
                _adapter.Dispose();
                _adapter = null;
            }
            if (e.OldElement != null)
                ((IListViewController)e.OldElement).ScrollToRequested -= HandleScrollToRequested;

            if (e.NewElement == null)
                return;

            if (Control == null)
            {
                var list = new AListView(Context);
                list.ItemClick += HandleItemClick;
                list.ItemLongClick += HandleItemLongClick;
                _refresh = new SwipeRefreshLayout(Context);
                _refresh.Refresh += HandleRefresh;
                _refresh.AddView(list);
                SetNativeControl(list, _refresh);
            }

            _adapter = new ListViewAdapter(Context, Element);
            Control.Adapter = _adapter;
            ((IListViewController)Element).ScrollToRequested += HandleScrollToRequested;
            UpdateIsRefreshing();
            UpdatePullToRefresh();
            UpdateHeader();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Control == null)
                return;

            if (e.PropertyName == ListView.IsRefreshingProperty.PropertyName)
                UpdateIsRefreshing();
            else if (e.PropertyName == ListView.IsPullToRefreshEnabledProperty.PropertyName || e.PropertyName == "RefreshAllowed")
                UpdatePullToRefresh();
            else if (e.PropertyName == ListView.HasUnevenRowsProperty.PropertyName || e.PropertyName == ListView.RowHeightProperty.PropertyName)
                _adapter?.NotifyDataSetChanged();
            else if (e.PropertyName == "HeaderElement")
                UpdateHeader();
        }

        void UpdateHeader()
        {
            if (_header != null)
                Control.RemoveHeaderView(_header);
            _header = MakeHeader(((IListViewController)Element).HeaderElement);
            if (_header != null)
                Control.AddHeaderView(_header);
        }

        ListHeaderContainer MakeHeader(Element element) =>
            element is View view ? new ListHeaderContainer(Context, Platform.CreateRendererWithContext(view, Context)) : null;

        void UpdateIsRefreshing()
        {
            _refresh.Refreshing = Element.IsRefreshing;
        }

        void UpdatePullToRefresh()
        {
            _refresh.Enabled = Element.IsPullToRefreshEnabled && ((IListViewController)Element).RefreshAllowed;
        }

        void HandleRefresh(object sender, EventArgs e)
        {
            if (Element == null)
                return;
            ((IElementController)Element).SetValueFromRenderer(ListView.IsRefreshingProperty, true);
            ((IListViewController)Element).SendRefreshing();
        }

        void HandleItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            _adapter?.OnItemClick(e.Position - Control.HeaderViewsCount);
        }

        void HandleItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            e.Handled = _adapter?.OnItemLongClick(e.Position - Control.HeaderViewsCount) == true;
        }

        /// <summary>ScrollTo: the item's row comes to the top of the list (MakeVisible: only if it is not in view).</summary>
        void HandleScrollToRequested(object sender, ScrollToRequestedEventArgs e)
        {
            int position = ((ITemplatedItemsView<Cell>)Element).TemplatedItems.GetGlobalIndexOfItem(((ITemplatedItemsListScrollToRequestedEventArgs)e).Item) + Control.HeaderViewsCount;
            AView row = position >= Control.HeaderViewsCount ? Control.GetChildAt(position) : null;
            if (row == null || (e.Position == ScrollToPosition.MakeVisible && row.Top >= Control.ScrollY && row.Bottom <= Control.ScrollY + Control.Height))
                return;
            // Only MakeVisible is told apart here: Start, Center and End all jump the row to the
            // top, with no animation. Xamarin.Forms' renderer places the row by the requested
            // position and animates when asked.
            Control.SetSelection(position);
        }

        public override SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
        {
            // A list takes the space it is given; its rows scroll.
            return new SizeRequest(new Size(Context.ToPixels(40), Context.ToPixels(40)), new Size(Context.ToPixels(40), Context.ToPixels(40)));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_adapter != null)
                {
                    _adapter.Dispose();
                    _adapter = null;
                }
                if (Control != null)
                {
                    Control.ItemClick -= HandleItemClick;
                    Control.ItemLongClick -= HandleItemLongClick;
                }
                if (Element != null)
                    ((IListViewController)Element).ScrollToRequested -= HandleScrollToRequested;
                if (_refresh != null)
                    _refresh.Refresh -= HandleRefresh;
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>The rows of a Forms ListView: its templated cells.</summary>
    sealed class ListViewAdapter : BaseAdapter
    {
        readonly Context _context;
        readonly ListView _element;
        readonly ITemplatedItemsList<Cell> _items;
        bool _disposed;

        public ListViewAdapter(Context context, ListView element)
        {
            _context = context;
            _element = element;
            _items = ((ITemplatedItemsView<Cell>)element).TemplatedItems;
            _items.CollectionChanged += HandleCollectionChanged;
        }

        void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!_disposed)
                NotifyDataSetChanged();
        }

        public override int Count => _items.Count;

        public override Java.Lang.Object GetItem(int position) => null;

        public override long GetItemId(int position) => position;

        public override bool IsEnabled(int position) => _items[position].IsEnabled;

        public override AView GetView(int position, AView convertView, ViewGroup parent)
        {
            Cell cell = _items[position];
            if (cell.Parent == null)
                cell.Parent = _element;
            AView cellView = CellRenderer.RendererFor(cell).GetCell(cell, convertView, parent, _context);
            ((ICellController)cell).SendAppearing();
            return cellView;
        }

        public void OnItemClick(int position)
        {
            if (position < 0 || position >= _items.Count || !_items[position].IsEnabled)
                return;
            ((IListViewController)_element).NotifyRowTapped(position, _items[position]);
        }

        /// <summary>A long press: the cell's context actions, if it has any, to pick one of; the one picked is activated.</summary>
        public bool OnItemLongClick(int position)
        {
            if (position < 0 || position >= _items.Count || !_items[position].HasContextActions)
                return false;
            IList<MenuItem> actions = _items[position].ContextActions;
            new global::Android.App.AlertDialog.Builder(_context)
                .SetItems(actions.Select(a => a.Text).ToArray(), (s, e) => ((IMenuItemController)actions[e.Which]).Activate())
                .Create()
                .Show();
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !_disposed)
            {
                _disposed = true;
                _items.CollectionChanged -= HandleCollectionChanged;
            }
            base.Dispose(disposing);
        }
    }
}
