using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using AColor = Android.Graphics.Color;
using APaint = Android.Graphics.Paint;
using AView = Android.Views.View;

namespace Seldenor.DrawingView.Android
{
    /// <summary>
    /// Shows a picture fitted into the view and draws the touched strokes over it. Strokes are
    /// kept in the picture's pixels, so the saved drawing has the picture's full size whatever the
    /// size of the view.
    /// </summary>
    public class DrawingCanvasView : AView
    {
        private class Stroke
        {
            public Path Path;
            public AColor Color;
            public float Width;
        }

        private static readonly AColor s_backgroundColor = AColor.DarkGray;

        private readonly List<Stroke> _strokes = new List<Stroke>();
        private readonly APaint _strokePaint;
        private readonly APaint _picturePaint = new APaint(PaintFlags.FilterBitmap);
        private Bitmap _picture;
        private Stroke _currentStroke;
        private float _lastX;
        private float _lastY;

        public DrawingCanvasView(Context context) : base(context)
        {
            _strokePaint = new APaint(PaintFlags.AntiAlias);
            _strokePaint.SetStyle(APaint.Style.Stroke);
            _strokePaint.StrokeCap = APaint.Cap.Round;
            _strokePaint.StrokeJoin = APaint.Join.Round;
        }

        /// <summary>
        /// Colour of the next stroke.
        /// </summary>
        public AColor PenColor { get; set; } = AColor.Red;

        /// <summary>
        /// Width of the next stroke, in dp of the view as shown.
        /// </summary>
        public float PenWidth { get; set; } = 4;

        /// <summary>
        /// While busy, touches draw nothing.
        /// </summary>
        public bool IsBusy { get; set; }

        public bool IsEmpty => _strokes.Count == 0;

        /// <summary>
        /// Raised when a stroke is added or taken away.
        /// </summary>
        public event EventHandler StrokesChanged;

        /// <summary>
        /// Shows another picture (null for a blank white sheet); the strokes are cleared.
        /// </summary>
        public void SetPicture(Bitmap picture)
        {
            _picture?.Recycle();
            _picture = picture;
            _strokes.Clear();
            _currentStroke = null;
            Invalidate();
            StrokesChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Takes the last stroke away.
        /// </summary>
        public void Undo()
        {
            if (_strokes.Count == 0)
                return;

            _strokes.RemoveAt(_strokes.Count - 1);
            _currentStroke = null;
            Invalidate();
            StrokesChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The picture with the strokes drawn on it, at the picture's size. The caller owns the
        /// bitmap.
        /// </summary>
        public Bitmap CreateDrawingBitmap()
        {
            var width = _picture?.Width ?? Math.Max(1, Width);
            var height = _picture?.Height ?? Math.Max(1, Height);
            var drawing = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            var canvas = new Canvas(drawing);
            DrawPictureAndStrokes(canvas);
            return drawing;
        }

        protected override void OnDraw(Canvas canvas)
        {
            canvas.DrawColor(s_backgroundColor);

            var saveCount = canvas.Save();
            canvas.Translate(OffsetX, OffsetY);
            canvas.Scale(Scale, Scale);
            DrawPictureAndStrokes(canvas);
            canvas.RestoreToCount(saveCount);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!Enabled || IsBusy)
                return false;

            // Touches are turned into the picture's pixels.
            var x = (e.GetX() - OffsetX) / Scale;
            var y = (e.GetY() - OffsetY) / Scale;

            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    _currentStroke = new Stroke
                    {
                        Path = new Path(),
                        Color = PenColor,
                        Width = PenWidth * Resources.DisplayMetrics.Density / Scale
                    };
                    _currentStroke.Path.MoveTo(x, y);
                    _strokes.Add(_currentStroke);
                    StrokesChanged?.Invoke(this, EventArgs.Empty);
                    break;

                case MotionEventActions.Move:
                    if (_currentStroke == null)
                        return false;
                    // A curve through the midpoints smooths the line between touch samples.
                    _currentStroke.Path.QuadTo(_lastX, _lastY, (x + _lastX) / 2, (y + _lastY) / 2);
                    break;

                case MotionEventActions.Up:
                    if (_currentStroke == null)
                        return false;
                    _currentStroke.Path.LineTo(x, y);
                    _currentStroke = null;
                    break;

                case MotionEventActions.Cancel:
                    _currentStroke = null;
                    break;

                default:
                    return false;
            }

            _lastX = x;
            _lastY = y;
            Invalidate();
            return true;
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            _currentStroke = null;
        }

        /// <summary>
        /// The picture fitted into the view, keeping its proportions; a blank sheet is the view's
        /// size.
        /// </summary>
        private float Scale => _picture == null || Width == 0 || Height == 0
            ? 1
            : Math.Min((float)Width / _picture.Width, (float)Height / _picture.Height);

        private float OffsetX => _picture == null ? 0 : (Width - _picture.Width * Scale) / 2;

        private float OffsetY => _picture == null ? 0 : (Height - _picture.Height * Scale) / 2;

        private void DrawPictureAndStrokes(Canvas canvas)
        {
            if (_picture != null)
                canvas.DrawBitmap(_picture, 0, 0, _picturePaint);
            else
                canvas.DrawColor(AColor.White);

            foreach (var stroke in _strokes)
            {
                _strokePaint.Color = stroke.Color;
                _strokePaint.StrokeWidth = stroke.Width;
                canvas.DrawPath(stroke.Path, _strokePaint);
            }
        }
    }
}
