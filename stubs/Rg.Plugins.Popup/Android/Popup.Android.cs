// Stand-in for Rg.Plugins.Popup (not served here): Android start-up. The activity given shows the popups: each
// pushed popup gets its renderer, laid over the activity's window (above the Forms pages); a popped one is
// removed and its renderer disposed.
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using FormsPlatform = Xamarin.Forms.Platform.Android.Platform;

namespace Rg.Plugins.Popup
{
    public static partial class Popup
    {
        /// <summary>The activity the popups are shown on.</summary>
        public static Context Context { get; private set; }

        public static void Init(Context context)
        {
            Context = context;
            PopupNavigation.Instance.PopupPlatform = new AndroidPopupPlatform();
        }

        sealed class AndroidPopupPlatform : IPopupPlatform
        {
            static Activity Activity => Context as Activity ?? throw new InvalidOperationException("Popup.Init needs the activity the popups are shown on.");

            public void Add(PopupPage page)
            {
                var activity = Activity;
                activity.RunOnUiThread(() =>
                {
                    var renderer = FormsPlatform.GetRenderer(page) ?? FormsPlatform.CreateRendererWithContext(page, activity);
                    ((ViewGroup)activity.Window.DecorView).AddView(renderer.View,
                        new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
                });
            }

            public void Remove(PopupPage page)
            {
                Activity.RunOnUiThread(() =>
                {
                    var renderer = FormsPlatform.GetRenderer(page);
                    if (renderer == null)
                        return;
                    (renderer.View.Parent as ViewGroup)?.RemoveView(renderer.View);
                    renderer.Dispose();
                });
            }
        }
    }
}
