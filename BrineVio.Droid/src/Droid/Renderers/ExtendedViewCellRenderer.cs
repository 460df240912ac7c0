/*
 * Android cell renderer for extended view cells marked as not clickable. For those cells it makes
 * the parent Android ListView's selector and cache colour hint transparent, so pressed rows show
 * no highlight.
 */
using Android.Views;
using BrineVio.Core.Views;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using MvvmCross;

[assembly: Xamarin.Forms.ExportCell(typeof(BrineVio.Core.Views.ExtendedViewCell), typeof(BrineVio.Droid.Renderers.ExtendedViewCellRenderer))]

namespace BrineVio.Droid.Renderers
{
    [Preserve(AllMembers = true)]
    public class ExtendedViewCellRenderer : ViewCellRenderer
    {
        protected override Android.Views.View GetCellCore(Xamarin.Forms.Cell item, Android.Views.View convertView, ViewGroup parent, Android.Content.Context context)
        {
            var view = base.GetCellCore(item, convertView, parent, context);

            var xfView = item as ExtendedViewCell;
            if (xfView != null)
            {
                // The selector belongs to the whole ListView, so once any non-clickable cell is
                // created here, the highlight is cleared for every row of that list.
                if (!xfView.IsClickable)
                {
                    var listView = parent as Android.Widget.ListView;
                    if (listView != null)
                    {
                        listView.SetSelector(Android.Resource.Color.Transparent);
                        listView.CacheColorHint = Android.Graphics.Color.Transparent;
                    }
                }
            }

            return view;
        }
    }
}
