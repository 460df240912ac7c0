// Stand-in for Rg.Plugins.Popup (not served here): the Android renderer of a popup page. The popup covers the
// activity's window, and its page is laid out over the whole area the renderer is given.
using Android.Content;
using Rg.Plugins.Popup.Droid.Renderers;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(PopupPage), typeof(PopupPageRenderer))]

namespace Rg.Plugins.Popup.Droid.Renderers
{
    public class PopupPageRenderer : PageRenderer
    {
        public PopupPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            Element?.Layout(new Rectangle(0, 0, Context.FromPixels(r - l), Context.FromPixels(b - t)));
            base.OnLayout(changed, l, t, r, b);
        }
    }
}
