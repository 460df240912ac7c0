/*
 * Android renderer for the extended list view that takes over IsRefreshing changes and drives the
 * pull-to-refresh spinner itself. It keeps the SwipeRefreshLayout that wraps the native list. It
 * posts the refreshing state onto that layout's message queue instead of setting it directly.
 */
using System;
using System.ComponentModel;
using Android.Views;
using AndroidX.SwipeRefreshLayout.Widget;
using MvvmCross;
using BrineVio.Core.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(BrineVio.Core.Views.ExtendedListView), typeof(BrineVio.Droid.Renderers.ExtendedListViewRenderer))]

namespace BrineVio.Droid.Renderers
{
    [Preserve(AllMembers = true)]
    public class ExtendedListViewRenderer : ListViewRenderer
    {
        private SwipeRefreshLayout _refreshLayout;

        public ExtendedListViewRenderer(Android.Content.Context context)
            : base(context)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _refreshLayout = null;
            }

            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);
            // The base renderer places the native list inside a SwipeRefreshLayout, so the
            // control's parent is cast to that type.
            _refreshLayout = (SwipeRefreshLayout)Control.Parent;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ListView.IsRefreshingProperty.PropertyName)
                UpdateIsRefreshing();
            else
                base.OnElementPropertyChanged(sender, e);
        }

        protected void UpdateIsRefreshing()
        {
            if (_refreshLayout == null)
            {
                return;
            }

            // The value is captured now and applied later by the posted action. The action checks
            // the field again because Dispose may have cleared it before the action runs.
            var isRefreshing = Element.IsRefreshing;
            _refreshLayout.Post(new Action(() => {
                if (_refreshLayout != null)
                {
                    _refreshLayout.Refreshing = isRefreshing;
                }
            }));
        }
    }
}
