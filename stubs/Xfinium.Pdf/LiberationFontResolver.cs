// Stand-in for the Xfinium.Pdf library (not served): the standard PDF font families, served to
// PDFsharp from Debian's fonts-liberation (metric-compatible with Helvetica, Times and Courier).
using System.IO;
using PdfSharp.Fonts;

namespace Xfinium.Pdf.Graphics.Text
{
    internal sealed class LiberationFontResolver : IFontResolver
    {
        private const string FontFolder = "/usr/share/fonts/truetype/liberation";
        private static readonly object Gate = new object();

        /// <summary>Installs the resolver unless the application has set one.</summary>
        internal static void Register()
        {
            lock (Gate)
            {
                if (GlobalFontSettings.FontResolver == null)
                    GlobalFontSettings.FontResolver = new LiberationFontResolver();
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            string family;
            switch (familyName.ToLowerInvariant())
            {
                case "times":
                case "times-roman":
                case "times new roman":
                case "liberation serif":
                    family = "LiberationSerif";
                    break;
                case "courier":
                case "courier new":
                case "liberation mono":
                    family = "LiberationMono";
                    break;
                default:
                    // Helvetica, Arial and anything else.
                    family = "LiberationSans";
                    break;
            }
            string style = isBold ? (isItalic ? "BoldItalic" : "Bold") : (isItalic ? "Italic" : "Regular");
            return new FontResolverInfo($"{family}-{style}");
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(Path.Combine(FontFolder, faceName + ".ttf"));
        }
    }
}
