/*
 * RecyclerView grid layout manager that picks its span count from a fixed column width. The
 * requested width in dp is converted to pixels at construction. On each layout pass the number of
 * columns is worked out again whenever the column width or the manager's width has changed, and
 * only then does the base GridLayoutManager lay out the children.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using AndroidX.RecyclerView.Widget;
using MvvmCross;

namespace BrineVio.Droid.Renderers.GridCollectionView
{
    /// <summary>
    /// Grid colum layout manager for Android Recycler view
    /// http://www.thedroidsonroids.com/2014/08/recyclerview-without-listview-the-missing-parts/
    /// </summary>
    [Preserve(AllMembers = true)]
    public class GridCollectionAutoFitLayoutManager : GridLayoutManager
    {
        /// <summary>
        /// Used, in dp, when the caller passes zero or a negative width.
        /// </summary>
        const int DefaultColumnWidth = 200;

        int _columnWidth;
        int _width;
        bool _columnWidthChanged = true;
        /// <summary>
        /// Both flags start as true so the first layout pass computes the span count.
        /// </summary>
        bool _widthChanged = true;

        public GridCollectionAutoFitLayoutManager(Context context, int columnWidth)
            : base(context, 1)
        {
            columnWidth = this.CheckedColumnWidth(context, columnWidth);

            this.SetColumnWidth(columnWidth);
        }

        public GridCollectionAutoFitLayoutManager(Context context, int columnWidth, int orientation, bool reverseLayout)
            : base(context, 1, orientation, reverseLayout)
        {
            columnWidth = this.CheckedColumnWidth(context, columnWidth);

            this.SetColumnWidth(columnWidth);
        }

        /// <summary>
        /// Converts dp to pixels with the display density; for example, 200 dp at a density of
        /// 2.625 gives 525 pixels.
        /// </summary>
        int CheckedColumnWidth(Context context, int columnWidth)
        {
            if (columnWidth <= 0)
            {
                columnWidth = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, GridCollectionAutoFitLayoutManager.DefaultColumnWidth, context.Resources.DisplayMetrics);
            }
            else
            {
                columnWidth = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, columnWidth, context.Resources.DisplayMetrics);
            }

            return columnWidth;
        }

        void SetColumnWidth(int newColumnWidth)
        {
            if (newColumnWidth > 0 && newColumnWidth != _columnWidth)
            {
                _columnWidth = newColumnWidth;
                _columnWidthChanged = true;
            }
        }

        public override void OnLayoutChildren(RecyclerView.Recycler recycler, RecyclerView.State state)
        {
            int width = this.Width;
            int height = this.Height;
            if (width != _width)
            {
                _widthChanged = true;
                _width = width;
            }
            // The available space is measured across the scrolling direction. For vertical lists
            // it is the width minus the horizontal padding; otherwise it is the height minus the
            // vertical padding.
            if ((_columnWidthChanged && _columnWidth > 0 && width > 0 && height > 0) || _widthChanged)
            {
                int availableSpace;
                if (this.Orientation == GridLayoutManager.Vertical)
                {
                    availableSpace = width - this.PaddingRight - this.PaddingLeft;
                }
                else
                {
                    availableSpace = height - this.PaddingTop - this.PaddingBottom;
                }
                // Example: a width of 1080 with no padding and a column width of 525 gives 1080 /
                // 525 = 2 spans. Any space narrower than one column still gives 1.
                int spanCount = Math.Max(1, availableSpace / _columnWidth);
                this.SpanCount = spanCount;

                _columnWidthChanged = false;
                _widthChanged = false;
            }

            base.OnLayoutChildren(recycler, state);
        }
    }
}
