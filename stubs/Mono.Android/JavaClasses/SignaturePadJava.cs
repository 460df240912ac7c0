// Stand-in for the Java class com.github.gcacace.signaturepad.views.SignaturePad (the Java library is not available
// here): the "Java side" that SignaturePad.Views' JNI binding calls through JavaWorld. It records the strokes it is given by touch,
// draws them into a Bitmap with a width that follows the pen's speed, and tells its OnSignedListener.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Java.Interop;

namespace Android.Runtime.JavaClasses
{
    internal sealed unsafe class SignaturePadJava : JavaSideObject, IJavaViewSide
    {
        struct TimedPoint
        {
            public float X;
            public float Y;
            public long Time;
            public float Width;
        }

        readonly List<List<TimedPoint>> _strokes = new List<List<TimedPoint>>();
        Context _context;
        Bitmap _bitmap;
        int _penColor = unchecked((int)0xFF000000);
        float _minWidth;
        float _maxWidth;
        float _velocityFilterWeight = 0.9f;
        float _lastVelocity;
        float _lastWidth;
        IntPtr _listener;
        object _listenerPeer;
        bool _isEmpty = true;

        public override IEnumerable<string> SuperNames => new[] { "android/view/View" };

        View PeerView => Peer as View;

        public override JniArgumentValue Invoke(string name, string signature, JniArgumentValue* args)
        {
            switch (name + signature)
            {
                case "<init>(Landroid/content/Context;Landroid/util/AttributeSet;)V":
                    _context = (Context)JavaWorld.GetPeer(args[0].L, typeof(Context), JniHandleOwnership.DoNotTransfer);
                    PeerView?.AttachContext(_context);
                    var density = _context?.Resources?.DisplayMetrics.Density ?? 1f;
                    _minWidth = 3 * density;
                    _maxWidth = 7 * density;
                    _lastWidth = (_minWidth + _maxWidth) / 2;
                    return default;
                case "isEmpty()Z":
                    return new JniArgumentValue(_isEmpty);
                case "getSignatureBitmap()Landroid/graphics/Bitmap;":
                    return Return(SignatureBitmap());
                case "setSignatureBitmap(Landroid/graphics/Bitmap;)V":
                    SetSignatureBitmap((Bitmap)JavaWorld.GetPeer(args[0].L, typeof(Bitmap), JniHandleOwnership.DoNotTransfer));
                    return default;
                case "getSignatureSvg()Ljava/lang/String;":
                    return new JniArgumentValue(JNIEnv.NewString(Svg()));
                case "getTransparentSignatureBitmap()Landroid/graphics/Bitmap;":
                    return Return(TransparentBitmap(false));
                case "getTransparentSignatureBitmap(Z)Landroid/graphics/Bitmap;":
                    return Return(TransparentBitmap(args[0].Z));
                case "clear()V":
                    Clear();
                    return default;
                // The library converts the width it is given from dp to pixels; here it is stored
                // as given, while the defaults set at construction are already multiplied by the
                // density.
                case "setMaxWidth(F)V":
                    _maxWidth = args[0].F;
                    return default;
                case "setMinWidth(F)V":
                    _minWidth = args[0].F;
                    return default;
                case "setOnSignedListener(Lcom/github/gcacace/signaturepad/views/SignaturePad$OnSignedListener;)V":
                    _listener = args[0].L;
                    _listenerPeer = _listener == IntPtr.Zero ? null : JavaWorld.PeerOf(_listener);
                    return default;
                case "setPenColor(I)V":
                    _penColor = args[0].I;
                    return default;
                case "setPenColorRes(I)V":
                    _penColor = (_context?.Resources ?? Android.App.Application.Context.Resources).GetColor(args[0].I, null);
                    return default;
                case "setVelocityFilterWeight(F)V":
                    _velocityFilterWeight = args[0].F;
                    return default;
                default:
                    throw new Java.Lang.Exception("java.lang.NoSuchMethodError: no method " + name + signature + " in com/github/gcacace/signaturepad/views/SignaturePad");
            }
        }

        static JniArgumentValue Return(Bitmap bitmap) => new JniArgumentValue(JNIEnv.ToLocalJniHandle(bitmap));

        void Tell(string method)
        {
            if (_listener != IntPtr.Zero)
                JavaWorld.Call(_listener, method, "()V", null);
        }

        Bitmap Drawing
        {
            get
            {
                var view = PeerView;
                int w = Math.Max(1, view?.Width ?? 1), h = Math.Max(1, view?.Height ?? 1);
                if (_bitmap == null || _bitmap.Width != w || _bitmap.Height != h)
                {
                    _bitmap?.Recycle();
                    _bitmap = Bitmap.CreateBitmap(w, h, Bitmap.Config.Argb8888);
                    Redraw();
                }
                return _bitmap;
            }
        }

        void Redraw()
        {
            _bitmap.EraseColor(0);
            using (var canvas = new Canvas(_bitmap))
            {
                foreach (var stroke in _strokes)
                {
                    for (var i = 0; i < stroke.Count; i++)
                        DrawPoint(canvas, stroke, i);
                }
            }
        }

        /// <summary>
        /// Each point after the first is joined to the one before by a straight line whose width is
        /// the mean of the two points' widths, where the library draws cubic Bezier curves through
        /// recent points with the width varying along them, so strokes here look more angular.
        /// </summary>
        void DrawPoint(Canvas canvas, List<TimedPoint> stroke, int i)
        {
            using (var paint = new Paint(PaintFlags.AntiAlias) { Color = new Color(_penColor), StrokeCap = Paint.Cap.Round, StrokeJoin = Paint.Join.Round })
            {
                var p = stroke[i];
                if (i == 0)
                {
                    canvas.DrawCircle(p.X, p.Y, p.Width / 2, paint);
                    return;
                }
                var q = stroke[i - 1];
                paint.SetStyle(Paint.Style.Stroke);
                paint.StrokeWidth = (p.Width + q.Width) / 2;
                canvas.DrawLine(q.X, q.Y, p.X, p.Y, paint);
            }
        }

        public bool OnTouchEvent(MotionEvent e)
        {
            var view = PeerView;
            if (view != null && !view.Enabled)
                return false;
            var point = new TimedPoint { X = e.GetX(), Y = e.GetY(), Time = e.EventTime };
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    view?.Parent?.RequestDisallowInterceptTouchEvent(true);
                    _lastVelocity = 0;
                    point.Width = (_minWidth + _maxWidth) / 2;
                    _lastWidth = point.Width;
                    _strokes.Add(new List<TimedPoint> { point });
                    Tell("onStartSigning");
                    using (var canvas = new Canvas(Drawing))
                        DrawPoint(canvas, _strokes[_strokes.Count - 1], 0);
                    SetEmpty(false);
                    return true;
                case MotionEventActions.Move:
                case MotionEventActions.Up:
                    if (_strokes.Count == 0)
                        return false;
                    var stroke = _strokes[_strokes.Count - 1];
                    var last = stroke[stroke.Count - 1];
                    var dist = (float)Math.Sqrt((point.X - last.X) * (point.X - last.X) + (point.Y - last.Y) * (point.Y - last.Y));
                    var velocity = dist / Math.Max(1, point.Time - last.Time);
                    velocity = _velocityFilterWeight * velocity + (1 - _velocityFilterWeight) * _lastVelocity;
                    _lastVelocity = velocity;
                    point.Width = Math.Max(_maxWidth / (velocity + 1), _minWidth);
                    if (dist > 0)
                    {
                        stroke.Add(point);
                        using (var canvas = new Canvas(Drawing))
                            DrawPoint(canvas, stroke, stroke.Count - 1);
                    }
                    if (e.ActionMasked == MotionEventActions.Up)
                        Tell("onSigned");
                    return true;
                default:
                    return false;
            }
        }

        public void OnDraw(Canvas canvas) => canvas.DrawBitmap(Drawing, 0, 0, null);

        public void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            if (w > 0 && h > 0)
                _ = Drawing;
        }

        void SetEmpty(bool empty) => _isEmpty = empty;

        void Clear()
        {
            _strokes.Clear();
            _bitmap?.EraseColor(0);
            SetEmpty(true);
            Tell("onClear");
        }

        Bitmap SignatureBitmap()
        {
            var drawing = Drawing;
            var result = Bitmap.CreateBitmap(drawing.Width, drawing.Height, Bitmap.Config.Argb8888);
            using (var canvas = new Canvas(result))
            {
                canvas.DrawColor(Color.White);
                canvas.DrawBitmap(drawing, 0, 0, null);
            }
            return result;
        }

        Bitmap TransparentBitmap(bool trimBlankSpace)
        {
            var drawing = Drawing;
            if (!trimBlankSpace || _isEmpty)
                return Bitmap.CreateBitmap(drawing);
            int minX = drawing.Width, minY = drawing.Height, maxX = -1, maxY = -1;
            for (var y = 0; y < drawing.Height; y++)
            {
                for (var x = 0; x < drawing.Width; x++)
                {
                    if (((uint)drawing.GetPixel(x, y) >> 24) == 0)
                        continue;
                    minX = Math.Min(minX, x);
                    maxX = Math.Max(maxX, x);
                    minY = Math.Min(minY, y);
                    maxY = Math.Max(maxY, y);
                }
            }
            if (maxX < 0)
                return Bitmap.CreateBitmap(drawing);
            return Bitmap.CreateBitmap(drawing, minX, minY, maxX - minX + 1, maxY - minY + 1);
        }

        void SetSignatureBitmap(Bitmap signature)
        {
            _strokes.Clear();
            var drawing = Drawing;
            drawing.EraseColor(0);
            if (signature != null)
            {
                // Fitted into the pad, centred, keeping its aspect ratio.
                var scale = Math.Min((float)drawing.Width / signature.Width, (float)drawing.Height / signature.Height);
                float w = signature.Width * scale, h = signature.Height * scale;
                float left = (drawing.Width - w) / 2, top = (drawing.Height - h) / 2;
                using (var canvas = new Canvas(drawing))
                    canvas.DrawBitmap(signature, null, new RectF(left, top, left + w, top + h), new Paint(PaintFlags.FilterBitmap));
                SetEmpty(false);
                Tell("onSigned");
            }
            else
            {
                SetEmpty(true);
            }
        }

        /// <summary>
        /// The SVG likewise holds one straight path per segment, where the library writes Bezier
        /// curves.
        /// </summary>
        string Svg()
        {
            var drawing = Drawing;
            var color = new Color(_penColor);
            var css = "#" + color.R.ToString("x2") + color.G.ToString("x2") + color.B.ToString("x2");
            var svg = new StringBuilder();
            svg.Append("<svg xmlns=\"http://www.w3.org/2000/svg\" version=\"1.2\" baseProfile=\"tiny\" height=\"").Append(drawing.Height)
                .Append("\" width=\"").Append(drawing.Width).Append("\" viewBox=\"0 0 ").Append(drawing.Width).Append(' ').Append(drawing.Height).Append("\">");
            svg.Append("<g stroke-linejoin=\"round\" stroke-linecap=\"round\" fill=\"none\" stroke=\"").Append(css).Append("\">");
            foreach (var stroke in _strokes)
            {
                for (var i = 1; i < stroke.Count; i++)
                {
                    var p = stroke[i - 1];
                    var q = stroke[i];
                    svg.Append("<path stroke-width=\"").Append(F((p.Width + q.Width) / 2)).Append("\" d=\"M")
                        .Append(F(p.X)).Append(',').Append(F(p.Y)).Append('L').Append(F(q.X)).Append(',').Append(F(q.Y)).Append("\"/>");
                }
                if (stroke.Count == 1)
                    svg.Append("<circle fill=\"").Append(css).Append("\" stroke=\"none\" cx=\"").Append(F(stroke[0].X)).Append("\" cy=\"").Append(F(stroke[0].Y)).Append("\" r=\"").Append(F(stroke[0].Width / 2)).Append("\"/>");
            }
            svg.Append("</g></svg>");
            return svg.ToString();
        }

        static string F(float v) => Math.Round(v, 2).ToString(CultureInfo.InvariantCulture);
    }
}
