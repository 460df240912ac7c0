/*
 * Adds fixed spacing around RecyclerView items. Each item gets the spacing on its leading sides,
 * and the trailing sides get it only at the end of the list, so the gap between two neighbours is
 * never doubled. The display mode decides which items count as the end: the last item for
 * Horizontal or Vertical, and the last item in each span line plus the last line for Grid.
 */
namespace BrineVio.Droid.Renderers.GridCollectionView
{
    using Android.Graphics;
    using Android.Views;
    using AndroidX.RecyclerView.Widget;
    using MvvmCross;

    [Preserve(AllMembers = true)]
    public class GridCollectionSpacingItemDecoration : RecyclerView.ItemDecoration
    {
        private readonly int _spacing;
        private readonly DisplayMode _displayMode;

        /// <summary>
        /// The one-argument form uses Grid mode.
        /// </summary>
        public GridCollectionSpacingItemDecoration(int spacing)
            : this(spacing, DisplayMode.Grid)
        {
        }

        public GridCollectionSpacingItemDecoration(int spacing, DisplayMode displayMode)
        {
            _spacing = spacing;
            _displayMode = displayMode;
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            var position = parent.GetChildViewHolder(view).AdapterPosition;
            var itemCount = state.ItemCount;
            var layoutManager = parent.GetLayoutManager();
            SetSpacingForDirection(outRect, layoutManager, position, itemCount);
        }

        private void SetSpacingForDirection(Rect outRect, RecyclerView.LayoutManager layoutManager, int position,
            int itemCount)
        {
            switch (_displayMode)
            {
                case DisplayMode.Horizontal:
                    outRect.Left = _spacing;
                    // With 5 items and spacing 8, items 0 to 3 get Right 0 and item 4 gets Right
                    // 8.
                    outRect.Right = position == itemCount - 1 ? _spacing : 0;
                    outRect.Top = _spacing;
                    outRect.Bottom = _spacing;
                    break;
                case DisplayMode.Vertical:
                    outRect.Left = _spacing;
                    outRect.Right = _spacing;
                    outRect.Top = _spacing;
                    outRect.Bottom = position == itemCount - 1 ? _spacing : 0;
                    break;
                case DisplayMode.Grid:
                    // With any other layout manager, Grid mode sets nothing and outRect stays as
                    // it was received.
                    if (layoutManager is GridLayoutManager gridLayoutManager)
                    {
                        var spanCount = gridLayoutManager.SpanCount;
                        // This is itemCount divided by spanCount, rounded up: 7 items with span 3
                        // gives (7 + 2) / 3 = 3.
                        var columns = (itemCount + spanCount - 1) / spanCount;

                        outRect.Left = _spacing;
                        outRect.Right = position % spanCount == spanCount - 1 ? _spacing : 0;
                        outRect.Top = _spacing;
                        outRect.Bottom = position / spanCount == columns - 1 ? _spacing : 0;
                    }

                    break;
            }
        }

        public enum DisplayMode
        {
            Horizontal = 0,
            Vertical = 1,
            Grid = 2
        }
    }
}
