// Stand-in for the Xfinium.Pdf library (not served): colours, brushes, pens, fonts, alignment and
// images. Only the members the PDF code calls; drawing is handed on to PDFsharp.
using System;
using System.IO;
using PdfSharp.Drawing;
using Xfinium.Pdf.Graphics.Text;

namespace Xfinium.Pdf.Graphics
{
    public class PdfRgbColor
    {
        public PdfRgbColor(int r, int g, int b)
        {
            R = r;
            G = g;
            B = b;
        }

        public int R { get; }
        public int G { get; }
        public int B { get; }

        internal XColor ToXColor() => XColor.FromArgb(R, G, B);
    }

    public class PdfBrush
    {
        public PdfBrush(PdfRgbColor color)
        {
            Color = color;
        }

        public PdfRgbColor Color { get; set; }

        internal XBrush ToXBrush() => new XSolidBrush(Color.ToXColor());
    }

    public class PdfPen
    {
        public PdfPen(PdfRgbColor color, double width)
        {
            Color = color;
            Width = width;
        }

        public PdfRgbColor Color { get; set; }
        public double Width { get; set; }
        /// <summary>Dash and gap lengths in points; null draws a solid line.</summary>
        public double[] DashPattern { get; set; }

        internal XPen ToXPen()
        {
            var pen = new XPen(Color.ToXColor(), Width);
            if (DashPattern != null && DashPattern.Length > 0)
            {
                // PDFsharp counts a custom dash pattern in pen widths.
                var pattern = new double[DashPattern.Length];
                for (int i = 0; i < pattern.Length; i++)
                    pattern[i] = DashPattern[i] / Width;
                pen.DashStyle = XDashStyle.Custom;
                pen.DashPattern = pattern;
            }
            return pen;
        }
    }

    public enum PdfGraphicAlign
    {
        Near,
        Center,
        Far
    }

    public enum PdfStandardFontFace
    {
        Helvetica,
        HelveticaBold
    }

    public abstract class PdfFont
    {
        public double Size { get; set; }

        internal abstract XFont ToXFont();
    }

    /// <summary>The standard faces, drawn with the Liberation fonts (see LiberationFontResolver).</summary>
    public class PdfStandardFont : PdfFont
    {
        public PdfStandardFont(PdfStandardFontFace face, double size)
        {
            Face = face;
            Size = size;
        }

        public PdfStandardFont(PdfStandardFont font)
            : this(font.Face, font.Size)
        {
        }

        public PdfStandardFontFace Face { get; set; }

        internal override XFont ToXFont()
        {
            LiberationFontResolver.Register();
            var style = Face == PdfStandardFontFace.HelveticaBold ? XFontStyleEx.Bold : XFontStyleEx.Regular;
            return new XFont("Helvetica", Size, style);
        }
    }

    /// <summary>An image; Width and Height are its size in pixels.</summary>
    public abstract class PdfImage
    {
        public int Width { get; set; }
        public int Height { get; set; }

        internal abstract XImage ToXImage();

        internal static byte[] ReadAll(Stream stream)
        {
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }
    }

    /// <summary>An image PDFsharp takes over by itself from a file or stream (JPEG, PNG).</summary>
    public abstract class PdfEncodedImage : PdfImage
    {
        internal PdfEncodedImage(byte[] data)
        {
            Data = data;
        }

        internal byte[] Data { get; }

        internal override XImage ToXImage() => XImage.FromStream(new MemoryStream(Data));
    }

    public class PdfJpegImage : PdfEncodedImage
    {
        public PdfJpegImage(string path)
            : this(File.ReadAllBytes(path))
        {
        }

        public PdfJpegImage(Stream stream)
            : this(ReadAll(stream))
        {
        }

        private PdfJpegImage(byte[] data)
            : base(data)
        {
            // Reads the size and the colour components from the first start-of-frame marker.
            int i = 2;
            while (i + 9 < data.Length)
            {
                byte marker = data[i + 1];
                if (data[i] != 0xFF || marker == 0xFF)
                {
                    i++;
                    continue;
                }
                if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD8))
                {
                    i += 2;
                    continue;
                }
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    Height = (data[i + 5] << 8) | data[i + 6];
                    Width = (data[i + 7] << 8) | data[i + 8];
                    Components = data[i + 9];
                    return;
                }
                i += 2 + ((data[i + 2] << 8) | data[i + 3]);
            }
            throw new InvalidDataException("The data is not a JPEG image.");
        }

        internal int Components { get; }
    }

    public class PdfPngImage : PdfEncodedImage
    {
        public PdfPngImage(string path)
            : base(File.ReadAllBytes(path))
        {
            // The IHDR chunk follows the 8-byte signature: width and height, big-endian.
            Width = (Data[16] << 24) | (Data[17] << 16) | (Data[18] << 8) | Data[19];
            Height = (Data[20] << 24) | (Data[21] << 16) | (Data[22] << 8) | Data[23];
        }
    }

    /// <summary>
    /// Uncompressed 8-bit samples, row by row: one byte a pixel is gray, three are RGB. Width and
    /// Height are set by the caller.
    /// </summary>
    public class PdfRawImage : PdfImage
    {
        private readonly byte[] _data;

        public PdfRawImage(Stream stream)
        {
            _data = ReadAll(stream);
        }

        internal override XImage ToXImage()
        {
            // Handed to PDFsharp as a 24-bit bottom-up BMP, rows padded to 4 bytes.
            int components = _data.Length / (Width * Height);
            int stride = (Width * 3 + 3) & ~3;
            var bmp = new byte[54 + stride * Height];
            void Put(int offset, int value) => BitConverter.GetBytes(value).CopyTo(bmp, offset);
            bmp[0] = (byte)'B';
            bmp[1] = (byte)'M';
            Put(2, bmp.Length);
            Put(10, 54);
            Put(14, 40);
            Put(18, Width);
            Put(22, Height);
            bmp[26] = 1;
            bmp[28] = 24;
            Put(34, stride * Height);
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    int source = (y * Width + x) * components;
                    int target = 54 + (Height - 1 - y) * stride + x * 3;
                    // BMP keeps blue, green, red.
                    bmp[target] = _data[source + (components == 3 ? 2 : 0)];
                    bmp[target + 1] = _data[source + (components == 3 ? 1 : 0)];
                    bmp[target + 2] = _data[source];
                }
            }
            return XImage.FromStream(new MemoryStream(bmp));
        }
    }
}
