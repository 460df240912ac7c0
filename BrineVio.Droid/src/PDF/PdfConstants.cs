/*
 * Fixed layout values for the PDF output: logo and placeholder image sizes, page size and margins,
 * asset file names, vertical spacing and the storage folder name. The signature image size is the
 * one value not fixed: it is worked out from the device's display density on first read and
 * cached.
 */
using System.Drawing;
using Android.App;
using MvvmCross;
using BrineVio.Core.Models.Device;

namespace BrineVio.PDF
{
    [Preserve(AllMembers = true)]
    internal static class PdfConstants
    {
        public static readonly SizeF LogoImageSize = new SizeF(116.8f, 24.6f);
        public static readonly Size EmptyImageSize = new Size(4, 3);

        public static readonly SizeF PageSize = new SizeF(597.6f, 842.4f);
        public static readonly Thickness<int> PageMargins = new Thickness<int>()
        {
            Bottom = 30,
            Left = 60,
            Right = 30,
            Top = 60
        };

        public const string EmptyImageAssetName = "pdfimage_empty.jpg";
        public const string LogoImageAssetName = "pdfimage_seldenor_logo.jpg";
        public static Size? _signatureImageSize;
        public static Size SignatureImageSize
        {
            get
            {
                // Lazily computed, because the display metrics are not available at startup.
                if (!_signatureImageSize.HasValue)
                {
                    float displayScale = (Application.Context.Resources.DisplayMetrics).Density;
                    // Scales a 400 by 300 base size by the screen density and truncates to whole
                    // pixels, so a density of 1.5 gives 600 by 450.
                    _signatureImageSize = new Size((int)(400 * displayScale), (int)(300 * displayScale));
                }
                return _signatureImageSize.Value;
            }
        }

        public const int PageVerticalSpacing = 20;

        public const string StorageDirectoryName = "PDFs";
    }
}
