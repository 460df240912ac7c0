/*
 * Draws a check box on top of a CompoundButton. OnDraw centres a square in the view and strokes a
 * rounded frame in FillColor, which is also filled while Checked, and only while checked it
 * strokes a three-point mark in TintColor. Setting Checked invalidates the view, so the new state
 * is drawn. FillColor and TintColor do not invalidate, so whoever sets them has to call
 * Invalidate.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using AColor = Android.Graphics.Color;

namespace Seldenor.CheckBox.Android
{
    /// <summary>
    /// A check box that draws itself: a frame in FillColor, filled while checked, with a check
    /// mark in TintColor.
    /// </summary>
    public class CheckBoxView : CompoundButton
    {
        /// <summary>
        /// One paint serves both the frame and the mark, so colour, alpha, width and style are set
        /// again before each shape.
        /// </summary>
        private readonly global::Android.Graphics.Paint _paint = new global::Android.Graphics.Paint(PaintFlags.AntiAlias);
        private readonly Path _mark = new Path();

        public CheckBoxView(Context context) : base(context)
        {
            Clickable = true;
            Focusable = true;
        }

        public AColor FillColor { get; set; }

        public AColor TintColor { get; set; }

        public override bool Checked
        {
            get => base.Checked;
            set
            {
                base.Checked = value;
                // Redraws the view so the frame switches between filled and outlined and the mark
                // appears or goes.
                Invalidate();
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            float size = System.Math.Min(Width, Height);
            // Nothing is drawn before layout gives the view a size.
            if (size <= 0)
                return;

            float left = (Width - size) / 2;
            float top = (Height - size) / 2;
            // The frame is a tenth of the side; for example, a 40 px square gives a 4 px frame.
            // The rect is inset by half of that so the stroke stays inside the square.
            float frame = size / 10;
            var box = new RectF(left + frame / 2, top + frame / 2, left + size - frame / 2, top + size - frame / 2);

            _paint.Color = FillColor;
            // A disabled box is drawn at half alpha. This is set after Color because setting Color
            // also sets the alpha.
            _paint.Alpha = Enabled ? 255 : 128;
            _paint.StrokeWidth = frame;
            _paint.SetStyle(Checked ? global::Android.Graphics.Paint.Style.FillAndStroke : global::Android.Graphics.Paint.Style.Stroke);
            canvas.DrawRoundRect(box, frame, frame, _paint);

            if (!Checked)
                return;

            _mark.Reset();
            // The mark's points are fractions of the side: at 40 px they are (10, 20.8), (17.2,
            // 28) and (30.4, 12.8), offset by left and top.
            _mark.MoveTo(left + size * 0.25f, top + size * 0.52f);
            _mark.LineTo(left + size * 0.43f, top + size * 0.70f);
            _mark.LineTo(left + size * 0.76f, top + size * 0.32f);

            _paint.Color = TintColor;
            _paint.Alpha = Enabled ? 255 : 128;
            _paint.StrokeWidth = size / 8;
            _paint.StrokeCap = global::Android.Graphics.Paint.Cap.Round;
            _paint.StrokeJoin = global::Android.Graphics.Paint.Join.Round;
            _paint.SetStyle(global::Android.Graphics.Paint.Style.Stroke);
            canvas.DrawPath(_mark, _paint);
        }
    }
}
