/*
 * Shows the cross-platform PdfView element on Android through a Pdfium PDFView control. When the
 * first element arrives, a native view is created that fills its parent, with the element's accent
 * color as background, and the element's reload event is subscribed. The file at FilePath is
 * loaded when a new element arrives and whenever that property changes. A reload request flips
 * annotation rendering, recycles the control and loads the file again. The renderer is its own
 * load, error and page-error listener.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Java.IO;
using Pdfium.Viewer;
using Pdfium.Viewer.Listener;
using Seldenor.PdfView.Core;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Seldenor.PdfView.Core.PdfView), typeof(Seldenor.PdfView.Android.PdfViewRenderer))]

namespace Seldenor.PdfView.Android
{
    public class PdfViewRenderer : ViewRenderer<Core.PdfView, Pdfium.Viewer.PDFView>, IOnLoadCompleteListener, IOnErrorListener, IOnPageErrorListener
    {
        /// <summary>
        /// Passed to every load. It starts false and flips on each reload request, so the first
        /// reload turns annotation rendering on and the second turns it off again.
        /// </summary>
        private bool _annotations;

        public PdfViewRenderer(Context context) : base(context)
        {
        }

        public static void Init()
        {
        }


        protected override void Dispose(bool disposing)
        {
            // Unsubscribing keeps the element's event from holding a reference to this renderer
            // after disposal.
            if (disposing)
            {
                Core.PdfView pdfView = Element;
                if (pdfView != null) pdfView.ReloadRequested -= Element_ReloadRequested;
            }

            base.Dispose(disposing);
        }


        void SetNativeView()
        {
            // Element must already be set, because its accent color becomes the background.
            Pdfium.Viewer.PDFView nativeView = new Pdfium.Viewer.PDFView(Context, null)
            {
                LayoutParameters = new ViewGroup.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent),
                Background = new ColorDrawable(Element.AccentColor.ToAndroid())
            };
            SetNativeControl(nativeView);
            Element.ReloadRequested += Element_ReloadRequested;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Core.PdfView> e)
        {
            base.OnElementChanged(e);

            // The native view is created only when there was no previous element, and that is also
            // where the reload handler is subscribed. A replaced element hands the handler on to
            // the new one.
            if (e.OldElement == null)
            {
                SetNativeView();
            }
            else
            {
                e.OldElement.ReloadRequested -= Element_ReloadRequested;
                if (e.NewElement != null) e.NewElement.ReloadRequested += Element_ReloadRequested;
            }

            // Update values.
            if (e.NewElement != null)
            {
                UpdatePdfFile();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only FilePath changes start a new load, and they are not passed to the base handler.
            if (e.PropertyName == Core.PdfView.FilePathProperty.PropertyName)
            {
                UpdatePdfFile();
            }
            else
            {
                base.OnElementPropertyChanged(sender, e);
            }
        }

        void UpdatePdfFile()
        {
            // With no control, no path or a missing file, nothing is loaded and no error is
            // raised.
            if (Control != null && Element?.FilePath != null)
            {
                var file = new File(Element.FilePath);
                if (file.Exists())
                {
                    // Vertical scrolling from the first page, with swipe and double tap enabled.
                    Control.FromFile(file)
                        .EnableSwipe(true)
                        .SwipeHorizontal(false)
                        .EnableDoubletap(true)
                        .DefaultPage(0)
                        .OnLoad(this)
                        .OnError(this)
                        .OnPageError(this)
                        .Spacing(10) // in dp
                        .EnableAnnotationRendering(_annotations)
                        .EnableAntialiasing(true) // improve rendering a little bit on low-res screens
                        .Load();
                }
            }
        }

        /// <summary>
        /// These listener callbacks take no action.
        /// </summary>
        public void LoadComplete(int p0)
        {
        }

        public void OnError(Java.Lang.Throwable p0)
        {
        }

        public void OnPageError(int p0, Java.Lang.Throwable p1)
        {
        }

        private void Element_ReloadRequested(object sender, EventArgs e)
        {
            _annotations = !_annotations;

            // The control is recycled only if it isn't already, then loaded again with the flipped
            // annotation flag.
            if (Control.IsRecycled == false)
                Control.Recycle();
            UpdatePdfFile();
        }
    }
}
