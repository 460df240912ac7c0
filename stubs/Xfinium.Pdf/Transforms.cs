// Stand-in for the Xfinium.Pdf library (not served): page transforms, here the replacement of the
// images a page shows. Works on the page's PDFsharp objects.
using System;
using PdfSharp.Pdf;
using Xfinium.Pdf.Graphics;

namespace Xfinium.Pdf.Transforms
{
    public abstract class PdfPageTransform
    {
        internal abstract void Apply(PdfSharp.Pdf.PdfPage page);
    }

    public class PdfPageTransformer
    {
        private readonly Xfinium.Pdf.PdfPage _page;

        public PdfPageTransformer(Xfinium.Pdf.PdfPage page)
        {
            _page = page;
        }

        public void ApplyTransform(PdfPageTransform transform)
        {
            transform.Apply(_page.Page);
        }
    }

    /// <summary>
    /// Raises ReplaceImage for every image in the page's resources; an image whose handler sets
    /// NewImage (a JPEG) gets its data replaced and keeps its place on the page.
    /// </summary>
    public class PdfReplaceImageTransform : PdfPageTransform
    {
        /// <summary>When set, OldImage gives the old image's size in pixels; otherwise it is null.</summary>
        public bool DecodeOldImage { get; set; }

        public event EventHandler<PdfReplaceImageEventArgs> ReplaceImage;

        internal override void Apply(PdfSharp.Pdf.PdfPage page)
        {
            var xObjects = page.Resources.Elements.GetDictionary("/XObject");
            if (xObjects == null)
                return;
            foreach (var name in xObjects.Elements.Keys)
            {
                var image = xObjects.Elements.GetDictionary(name);
                if (image == null || image.Elements.GetName("/Subtype") != "/Image")
                    continue;

                var args = new PdfReplaceImageEventArgs();
                if (DecodeOldImage)
                    args.OldImage = new PdfPageImage(image.Elements.GetInteger("/Width"), image.Elements.GetInteger("/Height"));
                ReplaceImage?.Invoke(this, args);
                if (args.NewImage != null)
                    Replace(image, (PdfJpegImage)args.NewImage);
            }
        }

        private static void Replace(PdfDictionary image, PdfJpegImage jpeg)
        {
            foreach (var key in new[] { "/DecodeParms", "/Decode", "/SMask", "/Mask", "/ImageMask", "/Intent" })
                image.Elements.Remove(key);
            image.Elements.SetName("/Filter", "/DCTDecode");
            image.Elements.SetInteger("/Width", jpeg.Width);
            image.Elements.SetInteger("/Height", jpeg.Height);
            image.Elements.SetName("/ColorSpace", jpeg.Components == 1 ? "/DeviceGray" : jpeg.Components == 4 ? "/DeviceCMYK" : "/DeviceRGB");
            image.Elements.SetInteger("/BitsPerComponent", 8);
            if (image.Stream == null)
                image.CreateStream(jpeg.Data);
            else
                image.Stream.Value = jpeg.Data;
            image.Elements.SetInteger("/Length", jpeg.Data.Length);
        }
    }

    public class PdfReplaceImageEventArgs : EventArgs
    {
        public PdfImage OldImage { get; internal set; }
        public PdfImage NewImage { get; set; }
    }

    /// <summary>An image found on a page, known by its size in pixels.</summary>
    internal sealed class PdfPageImage : PdfImage
    {
        internal PdfPageImage(int width, int height)
        {
            Width = width;
            Height = height;
        }

        internal override PdfSharp.Drawing.XImage ToXImage() => throw new NotSupportedException("An image read from a page is not drawn again.");
    }
}
