/*
 * Lays out, in code, a toolbar of five icon buttons above a DrawingCanvasView. OnMeasure and
 * OnLayout give the bar 48 dp at the top, split its width evenly among the buttons and hand the
 * remaining height to the canvas. The buttons and the canvas are exposed with no handlers attached
 * here. SetBusy switches all of them off or on together.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using AButton = Android.Widget.Button;
using AColor = Android.Graphics.Color;

namespace Seldenor.DrawingView.Android
{
    /// <summary>
    /// The drawing view's native view: a bar of icon buttons (close, undo, colour, width, save)
    /// at the top, with the drawing canvas below it.
    /// </summary>
    public class DrawingLayout : ViewGroup
    {
        private const int ToolbarHeightDp = 48;
        private const float IconSizeDp = 20;

        /// <summary>
        /// Each button's text is one character drawn in iconTypeface, so the icon that appears
        /// depends on that font.
        /// </summary>
        public DrawingLayout(Context context, Typeface iconTypeface) : base(context)
        {
            CloseButton = CreateButton(iconTypeface, "\uf00d");
            UndoButton = CreateButton(iconTypeface, "\uf0e2");
            ColorButton = CreateButton(iconTypeface, "\uf53f");
            WidthButton = CreateButton(iconTypeface, "\uf1fc");
            SaveButton = CreateButton(iconTypeface, "\uf0c7");

            Canvas = new DrawingCanvasView(context);
            AddView(Canvas);
        }

        public AButton CloseButton { get; }
        public AButton UndoButton { get; }
        public AButton ColorButton { get; }
        public AButton WidthButton { get; }
        public AButton SaveButton { get; }
        public DrawingCanvasView Canvas { get; }

        /// <summary>
        /// Builds a new array on every read, in left-to-right toolbar order. OnMeasure and OnLayout
        /// read it once into a local.
        /// </summary>
        private AButton[] Buttons => new[] { CloseButton, UndoButton, ColorButton, WidthButton, SaveButton };

        /// <summary>
        /// While busy, neither the buttons nor the canvas take touches.
        /// </summary>
        public void SetBusy(bool isBusy)
        {
            foreach (var button in Buttons)
                button.Enabled = !isBusy;
            Canvas.IsBusy = isBusy;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var width = MeasureSpec.GetSize(widthMeasureSpec);
            var height = MeasureSpec.GetSize(heightMeasureSpec);
            var toolbarHeight = ToolbarHeight;
            var buttons = Buttons;

            foreach (var button in buttons)
            {
                // Each button gets exactly its share of the width and the bar's height; for
                // example, 1080 px wide gives 216 px per button.
                button.Measure(MeasureSpec.MakeMeasureSpec(width / buttons.Length, MeasureSpecMode.Exactly),
                    MeasureSpec.MakeMeasureSpec(toolbarHeight, MeasureSpecMode.Exactly));
            }
            Canvas.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec(System.Math.Max(0, height - toolbarHeight), MeasureSpecMode.Exactly));

            SetMeasuredDimension(width, height);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            var width = r - l;
            var height = b - t;
            // The bar is clamped to the layout height so that no button extends past the bottom
            // edge.
            var toolbarHeight = System.Math.Min(ToolbarHeight, height);
            var buttons = Buttons;

            // The buttons share the bar's width equally.
            for (var i = 0; i < buttons.Length; i++)
                buttons[i].Layout(width * i / buttons.Length, 0, width * (i + 1) / buttons.Length, toolbarHeight);

            Canvas.Layout(0, toolbarHeight, width, height);
        }

        /// <summary>
        /// Converts 48 dp to pixels, truncated; at density 2.75 that is 132 px.
        /// </summary>
        private int ToolbarHeight => (int)(ToolbarHeightDp * Resources.DisplayMetrics.Density);

        private AButton CreateButton(Typeface iconTypeface, string icon)
        {
            var button = new AButton(Context)
            {
                Text = icon,
                Typeface = iconTypeface
            };
            // The icon size is in dp, so it scales with the display just as the bar does.
            button.SetTextSize(ComplexUnitType.Dip, IconSizeDp);
            button.SetTextColor(AColor.White);
            // With a transparent background only the white glyph shows.
            button.SetBackgroundColor(AColor.Transparent);
            AddView(button);
            return button;
        }
    }
}
