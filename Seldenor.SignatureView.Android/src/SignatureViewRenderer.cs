using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using FormsSignatureView = Seldenor.SignatureView.Core.SignatureView;
using NativeSignaturePad = SignaturePad.Views.SignaturePad;

[assembly: ExportRenderer(typeof(FormsSignatureView), typeof(Seldenor.SignatureView.Android.SignatureViewRenderer))]

namespace Seldenor.SignatureView.Android
{
    /// <summary>
    /// Shows the Forms SignatureView as the native signature pad, inks it in the element's Color,
    /// and gives the element its JPEG source: the signature drawn on white.
    /// </summary>
    public class SignatureViewRenderer : ViewRenderer<FormsSignatureView, NativeSignaturePad>
    {
        private const int JpegQuality = 95;

        /// <summary>
        /// Called by the app's setup so this assembly is loaded and its renderer export is seen.
        /// </summary>
        public static void Init()
        {
        }

        public SignatureViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<FormsSignatureView> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
                e.OldElement.JpegStreamSource = null;

            if (e.NewElement == null)
                return;

            if (Control == null)
                SetNativeControl(new NativeSignaturePad(Context, null));

            UpdatePenColor();
            e.NewElement.JpegStreamSource = OpenJpegStreamAsync;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == FormsSignatureView.ColorProperty.PropertyName)
                UpdatePenColor();
        }

        protected override void Dispose(bool disposing)
        {
            // A source left on the element would reach a disposed pad.
            if (disposing && Element != null)
                Element.JpegStreamSource = null;

            base.Dispose(disposing);
        }

        private void UpdatePenColor()
        {
            // The default colour leaves the pad's own ink (black).
            if (Element.Color != Xamarin.Forms.Color.Default)
                Control.SetPenColor(Element.Color.ToAndroid());
        }

        private Task<Stream> OpenJpegStreamAsync()
        {
            // The bitmap is taken now, on the caller's thread; only the encoding runs in the
            // background. JPEG has no transparency, so the bitmap with the white background is used.
            var signature = Control.SignatureBitmap;

            return Task.Run<Stream>(() =>
            {
                var stream = new MemoryStream();
                signature.Compress(Bitmap.CompressFormat.Jpeg, JpegQuality, stream);
                stream.Position = 0;
                return stream;
            });
        }
    }
}
