// Stand-in for the Pdfium PDF viewer Java library binding (Pdfium.Viewer; not available here): the view opens the
// PDF file (read with PDFsharp), knows its pages and current page, and reports load and errors to its listeners on
// the main looper. Nothing is rendered. Only the members the code uses.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Pdfium.Viewer.Listener;

namespace Pdfium.Viewer.Listener
{
    public interface IOnLoadCompleteListener : IJavaObject
    {
        void LoadComplete(int nbPages);
    }

    public interface IOnErrorListener : IJavaObject
    {
        void OnError(Java.Lang.Throwable t);
    }

    public interface IOnPageErrorListener : IJavaObject
    {
    }
}

namespace Pdfium.Viewer
{
    [Register("com/github/barteksc/pdfviewer/PDFView", DoNotGenerateAcw = true)]
    public class PDFView : FrameLayout
    {
        public PDFView(Context context, IAttributeSet set) : base(context, set) { }
        protected PDFView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool IsRecycled { get; private set; } = true;
        public string FilePath { get; private set; }
        public int PageCount { get; private set; }
        public int CurrentPage { get; private set; }

        public Configurator FromFile(Java.IO.File file) => new Configurator(this, file);

        public void Recycle()
        {
            IsRecycled = true;
            PageCount = 0;
            CurrentPage = 0;
            FilePath = null;
        }

        void Load(Configurator c)
        {
            Recycle();
            int pages;
            try
            {
                // Unlike the library, which decodes off the main thread through Pdfium, only the
                // page count is read here, synchronously on the caller's thread; the callbacks are
                // still posted to the main looper.
                using (var document = PdfSharp.Pdf.IO.PdfReader.Open(c.File.AbsolutePath, PdfSharp.Pdf.IO.PdfDocumentOpenMode.InformationOnly))
                    pages = document.PageCount;
            }
            catch (Exception e)
            {
                var error = new Java.IO.IOException("Cannot open the PDF " + c.File.AbsolutePath + ": " + e.Message);
                new Handler(Looper.MainLooper).Post(() => c.ErrorListener?.OnError(error));
                return;
            }
            IsRecycled = false;
            FilePath = c.File.AbsolutePath;
            PageCount = pages;
            CurrentPage = Math.Clamp(c.Page, 0, Math.Max(0, pages - 1));
            RequestLayout();
            new Handler(Looper.MainLooper).Post(() => c.LoadListener?.LoadComplete(pages));
        }

        public class Configurator : Java.Lang.Object
        {
            readonly PDFView _view;

            internal Configurator(PDFView view, Java.IO.File file)
            {
                _view = view;
                File = file;
            }

            internal Java.IO.File File { get; }
            internal int Page { get; private set; }
            internal IOnLoadCompleteListener LoadListener { get; private set; }
            internal IOnErrorListener ErrorListener { get; private set; }

            /// <summary>
            /// The library keeps swipe, double-tap, spacing, annotation and antialiasing settings
            /// and applies them when loading; here these calls, and OnPageError, ignore their
            /// argument and just return the configurator.
            /// </summary>
            public Configurator EnableSwipe(bool enableSwipe) => this;
            public Configurator SwipeHorizontal(bool swipeHorizontal) => this;
            public Configurator EnableDoubletap(bool enableDoubletap) => this;
            public Configurator DefaultPage(int defaultPage) { Page = defaultPage; return this; }
            public Configurator OnLoad(IOnLoadCompleteListener onLoadCompleteListener) { LoadListener = onLoadCompleteListener; return this; }
            public Configurator OnError(IOnErrorListener onErrorListener) { ErrorListener = onErrorListener; return this; }
            public Configurator OnPageError(IOnPageErrorListener onPageErrorListener) => this;
            public Configurator Spacing(int spacing) => this;
            public Configurator EnableAnnotationRendering(bool annotationRendering) => this;
            public Configurator EnableAntialiasing(bool antialiasing) => this;

            public void Load() => _view.Load(this);
        }
    }
}
