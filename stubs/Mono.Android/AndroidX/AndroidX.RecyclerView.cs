// Stand-in for the AndroidX RecyclerView binding (Android is not available here): a recycler view whose layout manager
// makes, binds and places a view holder per adapter position (all positions; views are kept by position, not
// recycled across), with item decorations' offsets and drag scrolling. Only the members the code uses.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    /// <summary>
    /// Shows an adapter's items as a drag-scrolled list or grid. Changes announced through the
    /// adapter reach the view's private observer, which marks the recycler's holders for rebinding,
    /// shifts them on inserts and removals, and requests layout. On measure and layout, the layout
    /// manager's Fill asks the recycler for one holder per position, creating and binding it when
    /// its view type or position changed. Fill then adds each holder's view as a child, drops
    /// children whose positions are gone, and stacks rows of one or more spans along the scroll
    /// axis after decoration offsets. Scroll offsets stay between zero and the content extent minus
    /// the view's size.
    /// </summary>
    [Register("androidx/recyclerview/widget/RecyclerView", DoNotGenerateAcw = true)]
    public class RecyclerView : ViewGroup
    {
        Adapter _adapter;
        LayoutManager _layout;
        readonly List<ItemDecoration> _decorations = new List<ItemDecoration>();
        readonly Recycler _recycler;
        readonly AdapterObserver _observer;
        float _lastX;
        float _lastY;
        bool _dragging;

        public RecyclerView(Context context) : base(context)
        {
            _recycler = new Recycler(this);
            _observer = new AdapterObserver(this);
        }

        public RecyclerView(Context context, IAttributeSet attrs) : this(context) { }
        protected RecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Stored only; nothing in this stub reads it, while AndroidX uses it to avoid requesting a
        /// full layout on adapter updates that cannot change the view's size.
        /// </summary>
        public bool HasFixedSize { get; set; }

        /// <summary>
        /// The animator is ignored here, so item changes are never animated, whereas the AndroidX
        /// RecyclerView runs a default item animator.
        /// </summary>
        public void SetItemAnimator(ItemAnimator animator) { }

        public Adapter GetAdapter() => _adapter;

        public void SetAdapter(Adapter adapter)
        {
            if (_adapter != null)
            {
                _adapter.Observers.Remove(_observer);
                _adapter.OnDetachedFromRecyclerView(this);
            }
            _recycler.Clear();
            _adapter = adapter;
            if (_adapter != null)
            {
                _adapter.Observers.Add(_observer);
                _adapter.OnAttachedToRecyclerView(this);
            }
            RequestLayout();
        }

        public LayoutManager GetLayoutManager() => _layout;

        public void SetLayoutManager(LayoutManager layout)
        {
            if (_layout != null)
                _layout.RecyclerView = null;
            _layout = layout;
            if (_layout != null)
                _layout.RecyclerView = this;
            RequestLayout();
        }

        public void AddItemDecoration(ItemDecoration decor)
        {
            _decorations.Add(decor);
            RequestLayout();
        }

        public ViewHolder GetChildViewHolder(View child) => _recycler.HolderOf(child);

        internal Rect DecorationOffsets(View child, State state)
        {
            var total = new Rect();
            foreach (var d in _decorations)
            {
                var r = new Rect();
                d.GetItemOffsets(r, child, this, state);
                total.Left += r.Left;
                total.Top += r.Top;
                total.Right += r.Right;
                total.Bottom += r.Bottom;
            }
            return total;
        }

        internal Recycler TheRecycler => _recycler;
        internal State NewState() => new State(_adapter?.ItemCount ?? 0);
        internal int ContentExtent { get; set; }

        int MaxScroll()
        {
            var horizontal = _layout is LinearLayoutManager l && l.Orientation == LinearLayoutManager.Horizontal;
            return Math.Max(0, ContentExtent - (horizontal ? Width : Height));
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var w = MeasureSpec.GetSize(widthMeasureSpec);
            var h = MeasureSpec.GetSize(heightMeasureSpec);
            var wExact = MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Exactly;
            var hExact = MeasureSpec.GetMode(heightMeasureSpec) == MeasureSpecMode.Exactly;
            if ((!wExact || !hExact) && _layout != null && _adapter != null)
            {
                var vertical = !(_layout is LinearLayoutManager l) || l.Orientation == LinearLayoutManager.Vertical;
                var extent = _layout.Fill(this, vertical ? w : h, false);
                if (vertical && !hExact)
                    h = ResolveSize(extent, heightMeasureSpec);
                if (!vertical && !wExact)
                    w = ResolveSize(extent, widthMeasureSpec);
            }
            SetMeasuredDimension(w, h);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if (_layout == null || _adapter == null)
            {
                RemoveAllViews();
                return;
            }
            _layout.OnLayoutChildren(_recycler, NewState());
            ScrollX = Math.Min(ScrollX, MaxScroll());
            ScrollY = Math.Min(ScrollY, MaxScroll());
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            switch (ev.ActionMasked)
            {
                case MotionEventActions.Down:
                    _lastX = ev.GetX();
                    _lastY = ev.GetY();
                    _dragging = false;
                    break;
                case MotionEventActions.Move:
                    var slop = ViewConfiguration.TouchSlopDp * (Resources?.DisplayMetrics.Density ?? 1f);
                    if (Math.Abs(ev.GetY() - _lastY) > slop || Math.Abs(ev.GetX() - _lastX) > slop)
                        _dragging = true;
                    break;
            }
            return _dragging;
        }

        /// <summary>
        /// Only dragging scrolls, by the finger's movement since the last event; there is no fling
        /// on release, unlike AndroidX, which keeps scrolling with the lifted finger's velocity.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.ActionMasked == MotionEventActions.Down)
            {
                _lastX = e.GetX();
                _lastY = e.GetY();
                return true;
            }
            if (e.ActionMasked == MotionEventActions.Move)
            {
                if (_layout is LinearLayoutManager l && l.Orientation == LinearLayoutManager.Horizontal)
                    ScrollX = Math.Clamp(ScrollX + (int)(_lastX - e.GetX()), 0, MaxScroll());
                else
                    ScrollY = Math.Clamp(ScrollY + (int)(_lastY - e.GetY()), 0, MaxScroll());
                _lastX = e.GetX();
                _lastY = e.GetY();
            }
            return true;
        }

        sealed class AdapterObserver : AdapterDataObserver
        {
            readonly RecyclerView _view;

            public AdapterObserver(RecyclerView view)
            {
                _view = view;
            }

            public override void OnChanged()
            {
                _view._recycler.Clear();
                _view.RequestLayout();
            }

            public override void OnItemRangeChanged(int positionStart, int itemCount)
            {
                _view._recycler.Invalidate(positionStart, itemCount);
                _view.RequestLayout();
            }

            public override void OnItemRangeInserted(int positionStart, int itemCount)
            {
                _view._recycler.Insert(positionStart, itemCount);
                _view.RequestLayout();
            }

            public override void OnItemRangeRemoved(int positionStart, int itemCount)
            {
                _view._recycler.Remove(positionStart, itemCount);
                _view.RequestLayout();
            }

        }

        internal abstract class AdapterDataObserver
        {
            public abstract void OnChanged();
            public abstract void OnItemRangeChanged(int positionStart, int itemCount);
            public abstract void OnItemRangeInserted(int positionStart, int itemCount);
            public abstract void OnItemRangeRemoved(int positionStart, int itemCount);
        }

        [Register("androidx/recyclerview/widget/RecyclerView$Adapter", DoNotGenerateAcw = true)]
        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<AdapterDataObserver> Observers = new List<AdapterDataObserver>();

            protected Adapter() { }
            protected Adapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual int GetItemViewType(int position) => 0;
            public virtual long GetItemId(int position) => -1;
            public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView) { }
            public virtual void OnDetachedFromRecyclerView(RecyclerView recyclerView) { }

            void Each(Action<AdapterDataObserver> a)
            {
                foreach (var o in Observers.ToArray())
                    a(o);
            }

            public void NotifyDataSetChanged() => Each(o => o.OnChanged());
            public void NotifyItemRangeInserted(int positionStart, int itemCount) => Each(o => o.OnItemRangeInserted(positionStart, itemCount));
            public void NotifyItemRangeRemoved(int positionStart, int itemCount) => Each(o => o.OnItemRangeRemoved(positionStart, itemCount));
        }

        [Register("androidx/recyclerview/widget/RecyclerView$ViewHolder", DoNotGenerateAcw = true)]
        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new ArgumentException("itemView may not be null");
            }

            protected ViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public View ItemView { get; }
            public int AdapterPosition { get; internal set; } = -1;
            public int ItemViewType { get; internal set; }
            public long ItemId { get; internal set; } = -1;
            internal bool Bound;
        }

        [Register("androidx/recyclerview/widget/RecyclerView$State", DoNotGenerateAcw = true)]
        public class State : Java.Lang.Object
        {
            internal State(int itemCount)
            {
                ItemCount = itemCount;
            }

            public int ItemCount { get; }
        }

        /// <summary>Keeps the view holder made for each adapter position.</summary>
        [Register("androidx/recyclerview/widget/RecyclerView$Recycler", DoNotGenerateAcw = true)]
        public sealed class Recycler : Java.Lang.Object
        {
            readonly RecyclerView _view;
            List<ViewHolder> _holders = new List<ViewHolder>();

            internal Recycler(RecyclerView view)
            {
                _view = view;
            }

            internal ViewHolder Find(int position) => position >= 0 && position < _holders.Count ? _holders[position] : null;
            internal ViewHolder HolderOf(View child) => _holders.Find(h => h != null && h.ItemView == child);

            /// <summary>
            /// A holder stays with one position and is never handed to another, unlike AndroidX,
            /// which recycles the holders of scrolled-off items through a shared pool.
            /// </summary>
            internal ViewHolder Holder(int position)
            {
                var adapter = _view._adapter;
                while (_holders.Count < adapter.ItemCount)
                    _holders.Add(null);
                if (_holders.Count > adapter.ItemCount)
                    _holders.RemoveRange(adapter.ItemCount, _holders.Count - adapter.ItemCount);
                var type = adapter.GetItemViewType(position);
                var holder = _holders[position];
                if (holder == null || holder.ItemViewType != type)
                {
                    holder = adapter.OnCreateViewHolder(_view, type);
                    holder.ItemViewType = type;
                    _holders[position] = holder;
                }
                if (!holder.Bound || holder.AdapterPosition != position)
                {
                    holder.AdapterPosition = position;
                    holder.ItemId = adapter.GetItemId(position);
                    adapter.OnBindViewHolder(holder, position);
                    holder.Bound = true;
                }
                return holder;
            }

            internal void Clear()
            {
                foreach (var h in _holders)
                {
                    if (h != null)
                        h.Bound = false;
                }
            }

            internal void Invalidate(int start, int count)
            {
                for (var i = start; i < start + count && i < _holders.Count; i++)
                {
                    if (_holders[i] != null)
                        _holders[i].Bound = false;
                }
            }

            /// <summary>Items came in at <paramref name="start"/>: the holders after them move on (and are bound again).</summary>
            internal void Insert(int start, int count)
            {
                // Holders after the insert are rebound at their new positions here, whereas
                // AndroidX shifts their positions without binding them again.
                _holders.InsertRange(Math.Min(start, _holders.Count), new ViewHolder[count]);
                Invalidate(start, _holders.Count - start);
            }

            internal void Remove(int start, int count)
            {
                if (start >= _holders.Count)
                    return;
                _holders.RemoveRange(start, Math.Min(count, _holders.Count - start));
                Invalidate(start, _holders.Count - start);
            }

        }

        [Register("androidx/recyclerview/widget/RecyclerView$ItemDecoration", DoNotGenerateAcw = true)]
        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state)
            {
                outRect.Set(0, 0, 0, 0);
            }
        }

        [Register("androidx/recyclerview/widget/RecyclerView$ItemAnimator", DoNotGenerateAcw = true)]
        public abstract class ItemAnimator : Java.Lang.Object
        {
        }

        [Register("androidx/recyclerview/widget/RecyclerView$LayoutManager", DoNotGenerateAcw = true)]
        public abstract class LayoutManager : Java.Lang.Object
        {
            protected LayoutManager() { }
            protected LayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            internal RecyclerView RecyclerView { get; set; }

            public int Width => RecyclerView?.Width ?? 0;
            public int Height => RecyclerView?.Height ?? 0;
            public int PaddingLeft => RecyclerView?.PaddingLeft ?? 0;
            public int PaddingTop => RecyclerView?.PaddingTop ?? 0;
            public int PaddingRight => RecyclerView?.PaddingRight ?? 0;
            public int PaddingBottom => RecyclerView?.PaddingBottom ?? 0;
            public int ItemCount => RecyclerView?.GetAdapter()?.ItemCount ?? 0;

            /// <summary>
            /// The base manager fills using the view's width here; AndroidX's base LayoutManager
            /// lays out nothing and only logs that subclasses must override this.
            /// </summary>
            public virtual void OnLayoutChildren(Recycler recycler, State state)
            {
                if (RecyclerView != null)
                    Fill(RecyclerView, RecyclerView.Width, true);
            }

            /// <summary>Measures (and when <paramref name="place"/> lays out) every item; returns the content's extent along the scroll axis.</summary>
            internal abstract int Fill(RecyclerView view, int crossSize, bool place);
        }
    }

    [Register("androidx/recyclerview/widget/LinearLayoutManager", DoNotGenerateAcw = true)]
    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
            ReverseLayout = reverseLayout;
        }

        protected LinearLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int Orientation { get; set; }
        /// <summary>
        /// Stored only; Fill always lays items out from the start edge, whereas AndroidX lays them
        /// out from the end when this is true.
        /// </summary>
        public bool ReverseLayout { get; set; }

        internal virtual int Spans => 1;

        public override void OnLayoutChildren(RecyclerView.Recycler recycler, RecyclerView.State state)
        {
            if (RecyclerView != null)
                Fill(RecyclerView, Orientation == Vertical ? RecyclerView.Width : RecyclerView.Height, true);
        }

        /// <summary>
        /// Every position is bound, measured and, when placing, laid out, not just the visible ones
        /// as in AndroidX, so a long adapter costs all its views.
        /// </summary>
        internal override int Fill(RecyclerView view, int crossSize, bool place)
        {
            var vertical = Orientation == Vertical;
            var adapter = view.GetAdapter();
            var count = adapter?.ItemCount ?? 0;
            var spans = Math.Max(1, Spans);
            var state = view.NewState();
            var crossPadStart = vertical ? view.PaddingLeft : view.PaddingTop;
            var crossAvail = Math.Max(0, crossSize - (vertical ? view.PaddingLeft + view.PaddingRight : view.PaddingTop + view.PaddingBottom));
            var cell = crossAvail / spans;
            var items = new List<(View Child, Rect Offsets)>();
            for (var i = 0; i < count; i++)
            {
                var holder = view.TheRecycler.Holder(i);
                var child = holder.ItemView;
                if (child.Parent != view)
                {
                    (child.Parent as ViewGroup)?.RemoveView(child);
                    view.AddView(child, -1, child.LayoutParameters ?? new ViewGroup.LayoutParams(vertical ? ViewGroup.LayoutParams.MatchParent : ViewGroup.LayoutParams.WrapContent, vertical ? ViewGroup.LayoutParams.WrapContent : ViewGroup.LayoutParams.MatchParent));
                }
                items.Add((child, view.DecorationOffsets(child, state)));
            }
            // Views of positions that are gone.
            for (var i = view.ChildCount - 1; i >= 0; i--)
            {
                var child = view.GetChildAt(i);
                if (!items.Exists(x => x.Child == child))
                    view.RemoveViewAt(i);
            }
            // The children in the adapter's order, as the items are laid out (an inserted item's view came in last).
            if (items.Where((x, i) => view.IndexOfChild(x.Child) != i).Any())
                items.ForEach(x => view.BringChildToFront(x.Child));

            var pos = vertical ? view.PaddingTop : view.PaddingLeft;
            for (var row = 0; row * spans < items.Count; row++)
            {
                var lineSize = 0;
                for (var s = 0; s < spans && row * spans + s < items.Count; s++)
                {
                    var (child, o) = items[row * spans + s];
                    var lp = child.LayoutParameters;
                    var crossUsed = vertical ? o.Left + o.Right : o.Top + o.Bottom;
                    var crossWanted = vertical ? lp.Width : lp.Height;
                    var crossSpec = crossWanted >= 0
                        ? View.MeasureSpec.MakeMeasureSpec(crossWanted, MeasureSpecMode.Exactly)
                        : View.MeasureSpec.MakeMeasureSpec(Math.Max(0, cell - crossUsed), spans > 1 || crossWanted == ViewGroup.LayoutParams.MatchParent ? MeasureSpecMode.Exactly : MeasureSpecMode.AtMost);
                    var mainWanted = vertical ? lp.Height : lp.Width;
                    var mainSpec = mainWanted >= 0 ? View.MeasureSpec.MakeMeasureSpec(mainWanted, MeasureSpecMode.Exactly) : View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                    if (vertical)
                        child.Measure(crossSpec, mainSpec);
                    else
                        child.Measure(mainSpec, crossSpec);
                    lineSize = Math.Max(lineSize, vertical ? child.MeasuredHeight + o.Top + o.Bottom : child.MeasuredWidth + o.Left + o.Right);
                }
                if (place)
                {
                    for (var s = 0; s < spans && row * spans + s < items.Count; s++)
                    {
                        var (child, o) = items[row * spans + s];
                        var cross = crossPadStart + s * cell;
                        if (vertical)
                            child.Layout(cross + o.Left - view.ScrollX, pos + o.Top - view.ScrollY, cross + o.Left + child.MeasuredWidth - view.ScrollX, pos + o.Top + child.MeasuredHeight - view.ScrollY);
                        else
                            child.Layout(pos + o.Left - view.ScrollX, cross + o.Top - view.ScrollY, pos + o.Left + child.MeasuredWidth - view.ScrollX, cross + o.Top + child.MeasuredHeight - view.ScrollY);
                    }
                }
                pos += lineSize;
            }
            pos += vertical ? view.PaddingBottom : view.PaddingRight;
            view.ContentExtent = pos;
            return pos;
        }
    }

    [Register("androidx/recyclerview/widget/GridLayoutManager", DoNotGenerateAcw = true)]
    public class GridLayoutManager : LinearLayoutManager
    {
        int _spanCount;

        public GridLayoutManager(Context context, int spanCount) : base(context, Vertical, false)
        {
            SpanCount = spanCount;
        }

        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout)
        {
            SpanCount = spanCount;
        }

        protected GridLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int SpanCount
        {
            get => _spanCount;
            set
            {
                if (value < 1)
                    throw new ArgumentException("Span count should be at least 1. Provided " + value);
                if (_spanCount == value)
                    return;
                _spanCount = value;
                RecyclerView?.RequestLayout();
            }
        }

        internal override int Spans => _spanCount;
    }
}
