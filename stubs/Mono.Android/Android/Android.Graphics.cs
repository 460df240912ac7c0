// Stand-in for Mono.Android's Android.Graphics (Android is not available here): colours, geometry, and bitmaps,
// canvases, paints, paths and typefaces that do their work through SkiaSharp. Only the members the code uses.
using System;
using System.IO;
using Android.Content.Res;
using Android.Runtime;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color : IEquatable<Color>
    {
        readonly uint _argb;

        public Color(int argb)
        {
            _argb = unchecked((uint)argb);
        }

        public Color(int r, int g, int b) : this(r, g, b, 255) { }

        public Color(int r, int g, int b, int a)
        {
            _argb = (uint)(Clamp(a) << 24 | Clamp(r) << 16 | Clamp(g) << 8 | Clamp(b));
        }

        public Color(byte r, byte g, byte b) : this(r, g, b, (byte)255) { }

        public Color(byte r, byte g, byte b, byte a)
        {
            _argb = (uint)(a << 24 | r << 16 | g << 8 | b);
        }

        static int Clamp(int v) => v < 0 ? 0 : v > 255 ? 255 : v;

        public byte A { get => (byte)(_argb >> 24); }
        public byte R { get => (byte)(_argb >> 16); }
        public byte G { get => (byte)(_argb >> 8); }
        public byte B { get => (byte)_argb; }

        public int ToArgb() => unchecked((int)_argb);

        public static implicit operator int(Color c) => c.ToArgb();

        public static Color Transparent => new Color(0);
        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color Gray => new Color(unchecked((int)0xFF888888));
        public static Color DarkGray => new Color(unchecked((int)0xFF444444));

        internal SKColor ToSK() => new SKColor(_argb);

        public bool Equals(Color other) => _argb == other._argb;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => (int)_argb;
        public override string ToString() => "Color [A=" + A + ", R=" + R + ", G=" + G + ", B=" + B + "]";
    }

    [Register("android/graphics/Rect", DoNotGenerateAcw = true)]
    public sealed class Rect : Java.Lang.Object
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public Rect() { }

        public Rect(int left, int top, int right, int bottom)
        {
            Set(left, top, right, bottom);
        }

        public Rect(Rect r) : this(r.Left, r.Top, r.Right, r.Bottom) { }

        public int Width() => Right - Left;
        public int Height() => Bottom - Top;

        public void Set(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }


        public string FlattenToString() => Left + " " + Top + " " + Right + " " + Bottom;
        public override string ToString() => "Rect(" + Left + ", " + Top + " - " + Right + ", " + Bottom + ")";
        public override bool Equals(object obj) => obj is Rect r && r.Left == Left && r.Top == Top && r.Right == Right && r.Bottom == Bottom;
        public override int GetHashCode() => HashCode.Combine(Left, Top, Right, Bottom);
    }

    [Register("android/graphics/RectF", DoNotGenerateAcw = true)]
    public sealed class RectF : Java.Lang.Object
    {
        public float Left;
        public float Top;
        public float Right;
        public float Bottom;

        public RectF() { }

        public RectF(float left, float top, float right, float bottom)
        {
            Set(left, top, right, bottom);
        }

        public RectF(Rect r) : this(r.Left, r.Top, r.Right, r.Bottom) { }

        public void Set(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        internal SKRect ToSK() => new SKRect(Left, Top, Right, Bottom);
        public override string ToString() => "RectF(" + Left + ", " + Top + ", " + Right + ", " + Bottom + ")";
    }

    [Register("android/graphics/Point", DoNotGenerateAcw = true)]
    public class Point : Java.Lang.Object
    {
        public int X;
        public int Y;

        public Point() { }

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public void Set(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    [Register("android/graphics/Insets", DoNotGenerateAcw = true)]
    public sealed class Insets : Java.Lang.Object
    {
        Insets(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }

        public static Insets Of(int left, int top, int right, int bottom) => new Insets(left, top, right, bottom);
    }

    /// <summary>A bitmap held in memory by SkiaSharp.</summary>
    [Register("android/graphics/Bitmap", DoNotGenerateAcw = true)]
    public sealed class Bitmap : Java.Lang.Object
    {
        SKBitmap _bitmap;
        Config _config;

        internal Bitmap(SKBitmap bitmap, Config config)
        {
            _bitmap = bitmap;
            _config = config;
        }

        internal SKBitmap Native => _bitmap ?? throw new InvalidOperationException("Can't call on a recycled bitmap");

        public int Width => Native.Width;
        public int Height => Native.Height;

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            // Android throws Java.Lang.IllegalArgumentException for a width or height of zero or
            // less, while this stub throws System.ArgumentException, so a catch written for the
            // Java exception type will not see it here.
            if (width <= 0 || height <= 0)
                throw new ArgumentException("width and height must be > 0");
            var bitmap = new SKBitmap(new SKImageInfo(width, height, config.ColorType, SKAlphaType.Premul));
            bitmap.Erase(SKColors.Transparent);
            return new Bitmap(bitmap, config);
        }

        /// <summary>
        /// Android throws when the region x, y, width, height reaches outside the source bitmap;
        /// this stub has no such check, and any part of the region beyond the source stays
        /// transparent in the result.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height)
        {
            var result = CreateBitmap(width, height, source._config);
            using (var canvas = new SKCanvas(result.Native))
                canvas.DrawBitmap(source.Native, new SKRect(x, y, x + width, y + height), new SKRect(0, 0, width, height));
            return result;
        }

        public static Bitmap CreateBitmap(Bitmap source) => CreateBitmap(source, 0, 0, source.Width, source.Height);

        public int GetPixel(int x, int y) => unchecked((int)(uint)Native.GetPixel(x, y));
        public void EraseColor(int color) => Native.Erase(new SKColor(unchecked((uint)color)));

        /// <summary>Writes the bitmap encoded as JPEG, PNG or WEBP (quality 0-100; ignored by PNG).</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (quality < 0 || quality > 100)
                throw new ArgumentException("quality must be 0..100");
            var source = Native;
            SKBitmap flattened = null;
            if (format == CompressFormat.Jpeg && source.AlphaType != SKAlphaType.Opaque)
            {
                // JPEG has no alpha: transparent pixels come out black, as on Android.
                flattened = new SKBitmap(new SKImageInfo(source.Width, source.Height, SKColorType.Rgba8888, SKAlphaType.Premul));
                using (var canvas = new SKCanvas(flattened))
                {
                    canvas.Clear(SKColors.Black);
                    canvas.DrawBitmap(source, 0, 0);
                }
                source = flattened;
            }
            try
            {
                using (var image = SKImage.FromBitmap(source))
                using (var data = image.Encode(format.Format, quality))
                {
                    if (data == null)
                        return false;
                    data.SaveTo(stream);
                    return true;
                }
            }
            finally
            {
                flattened?.Dispose();
            }
        }

        public void Recycle()
        {
            _bitmap?.Dispose();
            _bitmap = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Recycle();
            base.Dispose(disposing);
        }

        [Register("android/graphics/Bitmap$Config", DoNotGenerateAcw = true)]
        public sealed class Config : Java.Lang.Object
        {
            Config(string name, SKColorType colorType)
            {
                Name = name;
                ColorType = colorType;
            }

            internal string Name { get; }
            internal SKColorType ColorType { get; }

            public static readonly Config Argb8888 = new Config("ARGB_8888", SKColorType.Rgba8888);

            public override string ToString() => Name;
        }

        [Register("android/graphics/Bitmap$CompressFormat", DoNotGenerateAcw = true)]
        public sealed class CompressFormat : Java.Lang.Object
        {
            CompressFormat(string name, SKEncodedImageFormat format)
            {
                Name = name;
                Format = format;
            }

            internal string Name { get; }
            internal SKEncodedImageFormat Format { get; }

            public static readonly CompressFormat Jpeg = new CompressFormat("JPEG", SKEncodedImageFormat.Jpeg);
            public static readonly CompressFormat Png = new CompressFormat("PNG", SKEncodedImageFormat.Png);

            public override string ToString() => Name;
        }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeStream(Stream stream)
        {
            var bitmap = SKBitmap.Decode(stream);
            return bitmap == null ? null : new Bitmap(Normalize(bitmap), Bitmap.Config.Argb8888);
        }

        public static Bitmap DecodeFile(string pathName)
        {
            if (!File.Exists(pathName))
                return null;
            using (var stream = File.OpenRead(pathName))
                return DecodeStream(stream);
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            using (var stream = new MemoryStream(data, offset, length))
                return DecodeStream(stream);
        }

        /// <summary>A drawable resource: the image file the app registered for the id (Resources.AddFile).</summary>
        public static Bitmap DecodeResource(Resources res, int id)
        {
            var path = Resources.FileOf(id);
            return path == null ? null : DecodeFile(path);
        }

        static SKBitmap Normalize(SKBitmap bitmap)
        {
            if (bitmap.ColorType == SKColorType.Rgba8888)
                return bitmap;
            var copy = bitmap.Copy(SKColorType.Rgba8888);
            bitmap.Dispose();
            return copy;
        }
    }

    /// <summary>Draws with SkiaSharp into a Bitmap.</summary>
    [Register("android/graphics/Canvas", DoNotGenerateAcw = true)]
    public class Canvas : Java.Lang.Object
    {
        readonly SKCanvas _canvas;
        readonly Bitmap _bitmap;

        public Canvas(Bitmap bitmap)
        {
            _bitmap = bitmap;
            _canvas = new SKCanvas(bitmap.Native);
        }

        public int Width => _bitmap.Width;
        public int Height => _bitmap.Height;

        public int Save() => _canvas.Save();
        public void RestoreToCount(int count) => _canvas.RestoreToCount(count);
        public void Translate(float dx, float dy) => _canvas.Translate(dx, dy);
        public void Scale(float sx, float sy) => _canvas.Scale(sx, sy);
        /// <summary>
        /// Android returns false when the resulting clip is empty; this stub always returns true,
        /// even for a rectangle that lies wholly outside the bitmap.
        /// </summary>
        public bool ClipRect(float left, float top, float right, float bottom) { _canvas.ClipRect(new SKRect(left, top, right, bottom)); return true; }

        public void DrawColor(Color color) => _canvas.DrawColor(color.ToSK(), SKBlendMode.SrcOver);
        public void DrawPath(Path path, Paint paint) => _canvas.DrawPath(path.Native, paint.Native);
        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) => _canvas.DrawLine(startX, startY, stopX, stopY, paint.Native);
        public void DrawCircle(float cx, float cy, float radius, Paint paint) => _canvas.DrawCircle(cx, cy, radius, paint.Native);
        public void DrawOval(RectF oval, Paint paint) => _canvas.DrawOval(oval.ToSK(), paint.Native);
        public void DrawRect(Rect r, Paint paint) => _canvas.DrawRect(new SKRect(r.Left, r.Top, r.Right, r.Bottom), paint.Native);
        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) => _canvas.DrawRoundRect(rect.ToSK(), rx, ry, paint.Native);
        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) => _canvas.DrawBitmap(bitmap.Native, left, top, paint?.Native);

        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
            => DrawBitmap(bitmap, src, new RectF(dst), paint);

        public void DrawBitmap(Bitmap bitmap, Rect src, RectF dst, Paint paint)
        {
            var source = src == null ? new SKRect(0, 0, bitmap.Width, bitmap.Height) : new SKRect(src.Left, src.Top, src.Right, src.Bottom);
            _canvas.DrawBitmap(bitmap.Native, source, dst.ToSK(), paint?.Native);
        }

        public void DrawText(string text, float x, float y, Paint paint) => _canvas.DrawText(text, x, y, SKTextAlign.Left, paint.Font, paint.Native);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _canvas?.Dispose();
            base.Dispose(disposing);
        }
    }

    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        FilterBitmap = 2,
    }

    [Register("android/graphics/Paint", DoNotGenerateAcw = true)]
    public class Paint : Java.Lang.Object
    {
        readonly SKPaint _paint = new SKPaint { Color = SKColors.Black, Style = SKPaintStyle.Fill };
        readonly SKFont _font = new SKFont(SKTypeface.Default, 12f);
        Style _style = Style.Fill;
        Typeface _typeface;

        public Paint() { }

        public Paint(PaintFlags flags)
        {
            Flags = flags;
        }

        internal SKPaint Native => _paint;
        internal SKFont Font => _font;

        public PaintFlags Flags
        {
            get => (AntiAlias ? PaintFlags.AntiAlias : 0) | (FilterBitmap ? PaintFlags.FilterBitmap : 0);
            set
            {
                AntiAlias = value.HasFlag(PaintFlags.AntiAlias);
                FilterBitmap = value.HasFlag(PaintFlags.FilterBitmap);
            }
        }

        public Color Color
        {
            get => new Color(unchecked((int)(uint)_paint.Color));
            set => _paint.Color = value.ToSK();
        }

        public int Alpha
        {
            get => _paint.Color.Alpha;
            set => _paint.Color = _paint.Color.WithAlpha((byte)Math.Clamp(value, 0, 255));
        }

        public bool AntiAlias
        {
            get => _paint.IsAntialias;
            set { _paint.IsAntialias = value; _font.Edging = value ? SKFontEdging.Antialias : SKFontEdging.Alias; }
        }

        /// <summary>
        /// On Android this flag turns on bilinear filtering when a bitmap is scaled; here it is
        /// only stored and read back through Flags, and drawing never uses it.
        /// </summary>
        public bool FilterBitmap { get; set; }

        public float StrokeWidth
        {
            get => _paint.StrokeWidth;
            set => _paint.StrokeWidth = value;
        }

        public Cap StrokeCap
        {
            get => _paint.StrokeCap == SKStrokeCap.Round ? Cap.Round : _paint.StrokeCap == SKStrokeCap.Square ? Cap.Square : Cap.Butt;
            set => _paint.StrokeCap = value == Cap.Round ? SKStrokeCap.Round : value == Cap.Square ? SKStrokeCap.Square : SKStrokeCap.Butt;
        }

        public Join StrokeJoin
        {
            get => _paint.StrokeJoin == SKStrokeJoin.Round ? Join.Round : _paint.StrokeJoin == SKStrokeJoin.Bevel ? Join.Bevel : Join.Miter;
            set => _paint.StrokeJoin = value == Join.Round ? SKStrokeJoin.Round : value == Join.Bevel ? SKStrokeJoin.Bevel : SKStrokeJoin.Miter;
        }

        public void SetStyle(Style style)
        {
            _style = style;
            _paint.Style = style == Style.Stroke ? SKPaintStyle.Stroke : style == Style.FillAndStroke ? SKPaintStyle.StrokeAndFill : SKPaintStyle.Fill;
        }

        public float TextSize
        {
            get => _font.Size;
            set => _font.Size = value;
        }

        public Typeface Typeface => _typeface;

        public Typeface SetTypeface(Typeface typeface)
        {
            _typeface = typeface;
            _font.Typeface = typeface?.Native ?? SKTypeface.Default;
            return typeface;
        }

        public float MeasureText(string text) => _font.MeasureText(text ?? string.Empty, _paint);
        public float MeasureText(Java.Lang.ICharSequence text, int start, int end) => MeasureText(text.ToString().Substring(start, end - start));

        public float Ascent() => _font.Metrics.Ascent;
        public float FontSpacing => _font.Spacing;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _paint.Dispose();
                _font.Dispose();
            }
            base.Dispose(disposing);
        }

        [Register("android/graphics/Paint$Style", DoNotGenerateAcw = true)]
        public sealed class Style : Java.Lang.Object
        {
            Style() { }
            public static readonly Style Fill = new Style();
            public static readonly Style Stroke = new Style();
            public static readonly Style FillAndStroke = new Style();
        }

        [Register("android/graphics/Paint$Cap", DoNotGenerateAcw = true)]
        public sealed class Cap : Java.Lang.Object
        {
            Cap() { }
            public static readonly Cap Butt = new Cap();
            public static readonly Cap Round = new Cap();
            public static readonly Cap Square = new Cap();
        }

        [Register("android/graphics/Paint$Join", DoNotGenerateAcw = true)]
        public sealed class Join : Java.Lang.Object
        {
            Join() { }
            public static readonly Join Miter = new Join();
            public static readonly Join Round = new Join();
            public static readonly Join Bevel = new Join();
        }
    }

    [Register("android/graphics/Path", DoNotGenerateAcw = true)]
    public class Path : Java.Lang.Object
    {
        readonly SKPath _path = new SKPath();

        internal SKPath Native => _path;

        public void MoveTo(float x, float y) => _path.MoveTo(x, y);
        public void LineTo(float x, float y) => _path.LineTo(x, y);
        public void QuadTo(float x1, float y1, float x2, float y2) => _path.QuadTo(x1, y1, x2, y2);
        public void Reset() => _path.Reset();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _path.Dispose();
            base.Dispose(disposing);
        }
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3,
    }

    [Register("android/graphics/Typeface", DoNotGenerateAcw = true)]
    public class Typeface : Java.Lang.Object
    {
        Typeface(SKTypeface typeface)
        {
            Native = typeface;
        }

        internal SKTypeface Native { get; }

        public static Typeface Default { get; } = new Typeface(SKTypeface.Default);

        /// <summary>The family of <paramref name="family"/> in the given style (bold and italic from the system's fonts).</summary>
        public static Typeface Create(Typeface family, TypefaceStyle style)
        {
            var weight = style == TypefaceStyle.Bold || style == TypefaceStyle.BoldItalic ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal;
            var slant = style == TypefaceStyle.Italic || style == TypefaceStyle.BoldItalic ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright;
            var native = (family ?? Default).Native;
            return new Typeface(SKTypeface.FromFamilyName(native.FamilyName, weight, SKFontStyleWidth.Normal, slant) ?? native);
        }

        /// <summary>A font file from the app's assets.</summary>
        public static Typeface CreateFromAsset(AssetManager mgr, string path)
        {
            using (var stream = mgr.Open(path))
                return new Typeface(SKTypeface.FromStream(stream) ?? throw new Java.Lang.Exception("Font asset not found " + path));
        }
    }
}

namespace Android.Graphics.Drawables
{
    [Register("android/graphics/drawable/Drawable", DoNotGenerateAcw = true)]
    public abstract class Drawable : Java.Lang.Object
    {
        public Rect Bounds { get; set; } = new Rect();
        public virtual int IntrinsicWidth => -1;
        public virtual int IntrinsicHeight => -1;

        /// <summary>
        /// Android copies the new edges into the existing Bounds rectangle, so a Rect taken earlier
        /// from Bounds follows later changes; this stub assigns a new Rect, so a Rect taken before
        /// the call keeps the old edges.
        /// </summary>
        public void SetBounds(int left, int top, int right, int bottom) => Bounds = new Rect(left, top, right, bottom);

        public abstract void Draw(Canvas canvas);
    }

    [Register("android/graphics/drawable/ColorDrawable", DoNotGenerateAcw = true)]
    public class ColorDrawable : Drawable
    {
        public ColorDrawable() { }

        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }

        public override void Draw(Canvas canvas)
        {
            using (var paint = new Paint { Color = Color })
                canvas.DrawRect(Bounds, paint);
        }
    }

    [Register("android/graphics/drawable/BitmapDrawable", DoNotGenerateAcw = true)]
    public class BitmapDrawable : Drawable
    {
        /// <summary>
        /// The Resources argument is ignored here, whereas Android uses it to pick the target
        /// density; IntrinsicWidth and IntrinsicHeight below therefore give the bitmap's raw pixel
        /// size rather than a size scaled for the screen.
        /// </summary>
        public BitmapDrawable(Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
        public override int IntrinsicWidth => Bitmap?.Width ?? -1;
        public override int IntrinsicHeight => Bitmap?.Height ?? -1;

        public override void Draw(Canvas canvas)
        {
            if (Bitmap != null)
                canvas.DrawBitmap(Bitmap, null, Bounds, null);
        }
    }

    /// <summary>A drawable given by resource id (e.g. the selectable item background); it draws nothing.</summary>
    public class ResourceDrawable : Drawable
    {
        public ResourceDrawable(int resourceId)
        {
            ResourceId = resourceId;
        }

        public int ResourceId { get; }

        public override void Draw(Canvas canvas)
        {
        }
    }
}
