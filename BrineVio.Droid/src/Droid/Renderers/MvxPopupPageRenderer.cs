/*
 * Popup page renderer that asks for a new layout whenever the window's visible display frame
 * changes, such as when the soft keyboard opens or closes. It listens to global layout events only
 * while attached to a window and compares each frame with the last one it saw. Any error raised
 * during the check is logged and not rethrown.
 */
using System;
using Acr.UserDialogs;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Microsoft.Extensions.Logging;
using MvvmCross;
using Rg.Plugins.Popup.Droid.Renderers;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using BrineVio.Core.ViewModels;

[assembly: Xamarin.Forms.ExportRenderer(typeof(BrineVio.Core.Views.MvxPopupPage), typeof(BrineVio.Droid.Renderers.MvxPopupPageRenderer))]

namespace BrineVio.Droid.Renderers
{
    [Preserve(AllMembers = true)]
    public class MvxPopupPageRenderer : PopupPageRenderer
    {
        /// <summary>
        /// Set when disposing, so a global layout event delivered after Dispose returns without
        /// touching the page.
        /// </summary>
        private bool _disposed;
        private Rect _lastVisibleRect;
        private readonly ILogger<MvxPopupPageRenderer> _logger;

        private PopupPage CurrentElement => (PopupPage)Element;

        public MvxPopupPageRenderer(Context context)
            : base(context)
        {
            _logger = Mvx.IoCProvider.Resolve<ILoggerFactory>().CreateLogger<MvxPopupPageRenderer>();
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            ViewTreeObserver.GlobalLayout += GlobalLayoutObserver;
        }

        protected override void OnDetachedFromWindow()
        {
            ViewTreeObserver.GlobalLayout -= GlobalLayoutObserver;
            base.OnDetachedFromWindow();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposed = true;
            }
            base.Dispose(disposing);
        }

        private void GlobalLayoutObserver(object sender, EventArgs e)
        {
            try
            {
                var element = CurrentElement;

                if (_disposed || element == null)
                    return;

                var activity = (Android.App.Activity)Context;
                var decorView = activity?.Window?.DecorView;

                var visibleRect = new Rect();
                if (decorView != null)
                {
                    decorView.GetWindowVisibleDisplayFrame(visibleRect);
                }

                // Frames are compared through their flattened strings. The first event always
                // counts as a change because no frame is stored yet. A layout is requested only on
                // a change because each requested layout raises another global layout event.
                if (_lastVisibleRect?.FlattenToString() != visibleRect.FlattenToString())
                {
                    _lastVisibleRect = visibleRect;

                    RequestLayout();
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Cannot update the layout");
            }
        }
    }
}
