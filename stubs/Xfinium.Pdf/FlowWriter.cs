// Stand-in for the Xfinium.Pdf library (not served): the flow layout, drawing the content of a
// PdfFlowDocument on PDFsharp pages.
using System;
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;
using Xfinium.Pdf.Graphics;
using SharpDocument = PdfSharp.Pdf.PdfDocument;

namespace Xfinium.Pdf.FlowDocument
{
    internal sealed class FlowWriter : IDisposable
    {
        private readonly PdfFlowDocument _flowDocument;
        private readonly SharpDocument _document = new SharpDocument();
        private readonly Dictionary<(PdfStandardFontFace, double), XFont> _fonts = new Dictionary<(PdfStandardFontFace, double), XFont>();
        private XGraphics _graphics;
        private PdfFlowPageDefaults _page;
        private double _y;

        internal FlowWriter(PdfFlowDocument flowDocument)
        {
            _flowDocument = flowDocument;
        }

        private double PageTop => _page.Margins.Top;
        private double PageBottom => _page.Height - _page.Margins.Bottom;

        internal void Write(PdfFlowContent content)
        {
            if (_graphics == null)
                NewPage();
            var outer = content.OuterMargins ?? new PdfFlowContentMargins(0);
            // The gap above a block is dropped at the top of a page.
            if (_y > PageTop)
                _y += outer.Top;
            if (_y >= PageBottom)
                NewPage();
            double left = _page.Margins.Left + outer.Left;
            double width = _page.Width - _page.Margins.Left - _page.Margins.Right - outer.Left - outer.Right;
            content.Write(this, left, width);
            _y += outer.Bottom;
        }

        /// <summary>The top of a block of the given height, on a new page when it does not fit here.</summary>
        internal double Reserve(double height)
        {
            if (_y + height > PageBottom && _y > PageTop)
                NewPage();
            return _y;
        }

        internal void Advance(double height)
        {
            _y += height;
        }

        private void NewPage()
        {
            _graphics?.Dispose();
            _page = _flowDocument.CreatePageDefaults();
            var page = _document.AddPage();
            page.Width = XUnit.FromPoint(_page.Width);
            page.Height = XUnit.FromPoint(_page.Height);
            _graphics = XGraphics.FromPdfPage(page);
            _y = PageTop;
        }

        internal void Save(Stream stream)
        {
            if (_graphics == null)
                NewPage();
            _graphics.Dispose();
            _graphics = null;
            _flowDocument.DocumentInformation?.WriteTo(_document.Info);
            _document.Save(stream, false);
        }

        public void Dispose()
        {
            _graphics?.Dispose();
            _document.Dispose();
        }

        private XFont Font(PdfFont font)
        {
            // This stub accepts only standard fonts: any other PdfFont makes this cast throw
            // InvalidCastException, whereas Xfinium.Pdf can also draw text with TrueType fonts.
            var standard = (PdfStandardFont)font;
            var key = (standard.Face, standard.Size);
            if (!_fonts.TryGetValue(key, out var xFont))
                _fonts[key] = xFont = font.ToXFont();
            return xFont;
        }

        internal double LineHeight(PdfFont font) => Font(font).GetHeight();

        internal double TextWidth(string text, PdfFont font) => text.Length == 0 ? 0 : _graphics.MeasureString(text, Font(font)).Width;

        /// <summary>Breaks at line breaks, then between words, and inside a word longer than the width.</summary>
        internal List<string> WrapText(string text, PdfFont font, double width)
        {
            var lines = new List<string>();
            foreach (var paragraph in text.Replace("\r\n", "\n").Split('\n'))
            {
                string line = string.Empty;
                foreach (var word in paragraph.Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    if (line.Length == 0 || TextWidth(candidate, font) <= width)
                    {
                        line = candidate;
                    }
                    else
                    {
                        lines.Add(line);
                        line = word;
                    }
                    while (line.Length > 1 && TextWidth(line, font) > width)
                    {
                        int cut = line.Length - 1;
                        while (cut > 1 && TextWidth(line.Substring(0, cut), font) > width)
                            cut--;
                        lines.Add(line.Substring(0, cut));
                        line = line.Substring(cut);
                    }
                }
                lines.Add(line);
            }
            return lines;
        }

        internal void DrawText(string text, PdfFont font, PdfBrush brush, double x, double y)
        {
            if (text.Length > 0)
                _graphics.DrawString(text, Font(font), brush.ToXBrush(), x, y, XStringFormats.TopLeft);
        }

        internal void DrawImage(PdfImage image, double x, double y, double width, double height)
        {
            _graphics.DrawImage(image.ToXImage(), x, y, width, height);
        }

        internal void DrawLine(PdfPen pen, double x1, double y1, double x2, double y2)
        {
            if (pen != null)
                _graphics.DrawLine(pen.ToXPen(), x1, y1, x2, y2);
        }
    }
}
