// Stand-in for Mono.Android's Android.Widget (Android is not available here): plain widgets that keep their text and
// state, measure their text with SkiaSharp, lay out their children, and run their click/check events.
// Only the members the code uses.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Application = Android.App.Application;
using ICharSequence = Java.Lang.ICharSequence;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    [Register("android/widget/TextView", DoNotGenerateAcw = true)]
    public class TextView : View
    {
        ICharSequence _text = new Java.Lang.String(string.Empty);
        readonly TextPaint _paint = new TextPaint(PaintFlags.AntiAlias);
        ColorStateList _textColors = ColorStateList.ValueOf(Color.Black);
        int _maxLines = int.MaxValue;

        public TextView(Context context) : base(context)
        {
            _paint.TextSize = TypedValue.ApplyDimension(ComplexUnitType.Sp, 14, Metrics);
        }

        public TextView(Context context, IAttributeSet attrs) : this(context) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }
        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        DisplayMetrics Metrics => (Context ?? Application.Context)?.Resources?.DisplayMetrics ?? new DisplayMetrics();

        public string Text
        {
            get => _text.ToString();
            set => SetText(new Java.Lang.String(value ?? string.Empty), BufferType.Normal);
        }

        public void SetText(string text) => Text = text;

        /// <summary>
        /// The buffer type is ignored, so the text is stored as given. Android instead turns the
        /// text into a spannable or editable buffer for the Spannable and Editable types, and an
        /// EditText always holds an editable one.
        /// </summary>
        public virtual void SetText(ICharSequence text, BufferType type)
        {
            text ??= new Java.Lang.String(string.Empty);
            var old = _text.ToString();
            var now = text.ToString();
            _text = text;
            if (old != now)
            {
                TextChanged?.Invoke(this, new TextChangedEventArgs(now, 0, old.Length, now.Length));
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(_text as IEditable ?? new SpannableStringBuilder(_text)));
                RequestLayout();
            }
        }

        public int Length() => _text.Length();

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        /// <summary>The keyboard's action key was pressed (the host's "enter" on a field).</summary>
        public bool OnEditorAction(ImeAction actionCode)
        {
            var args = new EditorActionEventArgs(actionCode, null, false);
            EditorAction?.Invoke(this, args);
            return args.Handled;
        }

        public string Hint { get; set; }
        /// <summary>
        /// Gravity and Ellipsize are only stored in this stub. OnDraw always draws lines from the
        /// top-left padding corner and never shortens them with an ellipsis, whereas Android aligns
        /// text by gravity and ellipsizes it.
        /// </summary>
        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;
        public TextUtils.TruncateAt? Ellipsize { get; set; }
        public ImeAction ImeOptions { get; set; }
        public InputTypes InputType { get; set; } = InputTypes.ClassText;
        public Drawable[] CompoundDrawables { get; private set; } = new Drawable[4];

        public TextPaint Paint => _paint;

        public float TextSize
        {
            get => _paint.TextSize;
            set => SetTextSize(ComplexUnitType.Sp, value);
        }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            _paint.TextSize = TypedValue.ApplyDimension(unit, size, Metrics);
            RequestLayout();
        }

        public Typeface Typeface
        {
            get => _paint.Typeface;
            set
            {
                _paint.SetTypeface(value);
                RequestLayout();
            }
        }

        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = Typeface.Create(tf, style);

        /// <summary>
        /// Both overloads only store the colors and do not redraw. OnDraw later uses only the
        /// default color, so state colors (pressed, disabled and so on) never show here, unlike
        /// Android, which draws the color for the view's current state.
        /// </summary>
        public void SetTextColor(Color color) => _textColors = ColorStateList.ValueOf(color);
        public void SetTextColor(ColorStateList colors) => _textColors = colors;

        public int MaxLines
        {
            get => _maxLines;
            set => SetMaxLines(value);
        }

        public void SetMaxLines(int maxLines)
        {
            _maxLines = maxLines;
            RequestLayout();
        }

        /// <summary>
        /// Compound drawables are stored and their left and right widths are counted when
        /// measuring, but OnDraw never draws them. Android draws them beside the text.
        /// </summary>
        public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom) => CompoundDrawables = new[] { left, top, right, bottom };

        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom)
        {
            foreach (var d in new[] { left, top, right, bottom })
                d?.SetBounds(0, 0, Math.Max(0, d.IntrinsicWidth), Math.Max(0, d.IntrinsicHeight));
            SetCompoundDrawables(left, top, right, bottom);
        }

        /// <summary>The lines the text breaks into at the given width (by words), at most MaxLines.</summary>
        internal IList<string> BreakLines(int width)
        {
            var lines = new List<string>();
            foreach (var paragraph in Text.Split('\n'))
            {
                var line = string.Empty;
                foreach (var word in paragraph.Split(' '))
                {
                    var candidate = line.Length == 0 ? word : line + " " + word;
                    // A single word wider than the width stays whole on its line and runs past the
                    // edge. Android's line breaking splits such a word. For example, at width 50 a
                    // word measuring 80 gives one line of 80.
                    if (line.Length > 0 && width > 0 && _paint.MeasureText(candidate) > width)
                    {
                        lines.Add(line);
                        line = word;
                    }
                    else
                    {
                        line = candidate;
                    }
                }
                lines.Add(line);
            }
            if (lines.Count > _maxLines)
                lines.RemoveRange(_maxLines, lines.Count - _maxLines);
            return lines;
        }

        int LineHeight => (int)Math.Ceiling(_paint.FontSpacing);

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var shown = Text.Length > 0 ? Text : Hint ?? string.Empty;
            var natural = 0f;
            foreach (var line in shown.Split('\n'))
                natural = Math.Max(natural, _paint.MeasureText(line));
            var drawables = (CompoundDrawables[0]?.Bounds.Width() ?? 0) + (CompoundDrawables[2]?.Bounds.Width() ?? 0);
            var width = ResolveSize((int)Math.Ceiling(natural) + PaddingLeft + PaddingRight + drawables, widthMeasureSpec);
            width = Math.Max(width, MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Exactly ? width : SuggestedMinimumWidth);
            var lines = Math.Max(1, BreakLines(width - PaddingLeft - PaddingRight - drawables).Count);
            var height = ResolveSize(lines * LineHeight + PaddingTop + PaddingBottom, heightMeasureSpec);
            SetMeasuredDimension(width, Math.Max(height, MeasureSpec.GetMode(heightMeasureSpec) == MeasureSpecMode.Exactly ? height : SuggestedMinimumHeight));
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            _paint.Color = new Color(_textColors.DefaultColor);
            var y = PaddingTop - _paint.Ascent();
            // Only Text is drawn. When it is empty nothing appears, even though OnMeasure sized
            // the view for the Hint. Android draws the hint in that case.
            foreach (var line in BreakLines(Width - PaddingLeft - PaddingRight))
            {
                canvas.DrawText(line, PaddingLeft, y, _paint);
                y += LineHeight;
            }
        }

        [Register("android/widget/TextView$BufferType", DoNotGenerateAcw = true)]
        public sealed class BufferType : Java.Lang.Object
        {
            BufferType() { }
            public static readonly BufferType Normal = new BufferType();
            public static readonly BufferType Spannable = new BufferType();
            public static readonly BufferType Editable = new BufferType();
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(ImeAction actionId, KeyEvent e, bool handled)
            {
                ActionId = actionId;
                Event = e;
                Handled = handled;
            }

            public ImeAction ActionId { get; }
            public KeyEvent Event { get; }
            public bool Handled { get; set; }
        }
    }

    [Register("android/widget/EditText", DoNotGenerateAcw = true)]
    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Focusable = true;
            FocusableInTouchMode = true;
            Clickable = true;
        }

        public EditText(Context context, IAttributeSet attrs) : this(context) { }
        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int SelectionEnd { get; private set; }

        public override void SetText(ICharSequence text, BufferType type)
        {
            base.SetText(text, type);
            SelectionEnd = Math.Min(SelectionEnd, Length());
        }

        public void SetSelection(int index)
        {
            if (index < 0 || index > Length())
                throw new IndexOutOfRangeException("setSelection(" + index + ") out of range");
            SelectionEnd = index;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.ActionMasked == MotionEventActions.Up && Enabled)
                RequestFocus();
            return base.OnTouchEvent(e);
        }
    }

    [Register("android/widget/Button", DoNotGenerateAcw = true)]
    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Clickable = true;
            Focusable = true;
            Gravity = GravityFlags.Center;
        }

        public Button(Context context, IAttributeSet attrs) : this(context) { }
        protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("android/widget/CompoundButton", DoNotGenerateAcw = true)]
    public abstract class CompoundButton : Button
    {
        bool _checked;

        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        internal virtual void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            Toggle();
            base.PerformClick();
            return true;
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    [Register("android/widget/CheckBox", DoNotGenerateAcw = true)]
    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        protected CheckBox(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("android/widget/Switch", DoNotGenerateAcw = true)]
    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        protected Switch(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("android/widget/RadioButton", DoNotGenerateAcw = true)]
    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        protected RadioButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>A radio button is only checked by a click, not unchecked.</summary>
        internal override void Toggle()
        {
            if (!Checked)
                base.Toggle();
        }
    }

    [Register("android/widget/CheckedTextView", DoNotGenerateAcw = true)]
    public class CheckedTextView : TextView
    {
        public CheckedTextView(Context context) : base(context) { }
        protected CheckedTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// A plain flag with no check mark drawn and no change event. Android's CheckedTextView
        /// draws its check mark drawable for the state.
        /// </summary>
        public bool Checked { get; set; }
    }

    [Register("android/widget/ProgressBar", DoNotGenerateAcw = true)]
    public class ProgressBar : View
    {
        int _progress;

        /// <summary>
        /// ProgressBar and its seek and rating subclasses draw nothing in this stub, and they have
        /// no touch tracking start or stop events. On Android they draw a bar, thumb or stars.
        /// </summary>
        public ProgressBar(Context context) : base(context) { }
        protected ProgressBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Setting Max does not re-clamp the current progress. Android's setMax lowers the progress
        /// to the new maximum, while here a progress of 80 stays 80 after Max becomes 50, until the
        /// next set.
        /// </summary>
        public int Max { get; set; } = 100;
        public bool Indeterminate { get; set; }

        public virtual int Progress
        {
            get => _progress;
            set => SetProgressInternal(value, false);
        }

        internal virtual void SetProgressInternal(int progress, bool fromUser)
        {
            _progress = Math.Clamp(progress, 0, Max);
        }
    }

    [Register("android/widget/AbsSeekBar", DoNotGenerateAcw = true)]
    public abstract class AbsSeekBar : ProgressBar
    {
        protected AbsSeekBar(Context context) : base(context)
        {
            Focusable = true;
        }

        protected AbsSeekBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>A drag sets the progress from the touch position along the bar.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!Enabled)
                return false;
            if (e.ActionMasked != MotionEventActions.Cancel)
            {
                var available = Width - PaddingLeft - PaddingRight;
                var scale = available <= 0 ? 0f : Math.Clamp((e.GetX() - PaddingLeft) / available, 0f, 1f);
                SetProgressInternal((int)Math.Round(scale * Max), true);
            }
            return true;
        }
    }

    [Register("android/widget/SeekBar", DoNotGenerateAcw = true)]
    public class SeekBar : AbsSeekBar
    {
        public SeekBar(Context context) : base(context) { }
        protected SeekBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal override void SetProgressInternal(int progress, bool fromUser)
        {
            var old = Progress;
            base.SetProgressInternal(progress, fromUser);
            if (Progress != old)
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, Progress, fromUser));
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
            {
                SeekBar = seekBar;
                Progress = progress;
                FromUser = fromUser;
            }

            public SeekBar SeekBar { get; }
            public int Progress { get; }
            public bool FromUser { get; }
        }
    }

    [Register("android/widget/RatingBar", DoNotGenerateAcw = true)]
    public class RatingBar : AbsSeekBar
    {
        public RatingBar(Context context) : base(context)
        {
            // The star count is fixed at 5 here and Max is set to it. Each star is therefore one
            // progress step: Rating 3.4 rounds to progress 3 and reads back as 3.
            Max = NumStars;
        }

        protected RatingBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        const int NumStars = 5;

        public float Rating
        {
            get => Progress * (float)NumStars / Math.Max(1, Max);
            set => SetProgressInternal((int)Math.Round(value * Max / NumStars), false);
        }

        internal override void SetProgressInternal(int progress, bool fromUser)
        {
            var old = Progress;
            base.SetProgressInternal(progress, fromUser);
            if (Progress != old)
                RatingBarChange?.Invoke(this, new RatingBarChangeEventArgs(this, Rating, fromUser));
        }

        public event EventHandler<RatingBarChangeEventArgs> RatingBarChange;

        public class RatingBarChangeEventArgs : EventArgs
        {
            public RatingBarChangeEventArgs(RatingBar ratingBar, float rating, bool fromUser)
            {
                RatingBar = ratingBar;
                Rating = rating;
                FromUser = fromUser;
            }

            public RatingBar RatingBar { get; }
            public float Rating { get; }
            public bool FromUser { get; }
        }
    }

    [Register("android/widget/ImageView", DoNotGenerateAcw = true)]
    public class ImageView : View
    {
        Drawable _drawable;

        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : this(context) { }
        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Drawable Drawable => _drawable;
        /// <summary>
        /// The scale type is ignored. OnDraw always stretches the drawable to the padded bounds,
        /// which corresponds to Android's FitXy; Android honors the scale type given.
        /// </summary>
        public void SetScaleType(ScaleType scaleType) { }

        public void SetImageBitmap(Bitmap bm)
        {
            _drawable = bm == null ? null : new BitmapDrawable(Resources, bm);
            RequestLayout();
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var w = Math.Max(0, _drawable?.IntrinsicWidth ?? 0) + PaddingLeft + PaddingRight;
            var h = Math.Max(0, _drawable?.IntrinsicHeight ?? 0) + PaddingTop + PaddingBottom;
            SetMeasuredDimension(ResolveSize(Math.Max(w, SuggestedMinimumWidth), widthMeasureSpec), ResolveSize(Math.Max(h, SuggestedMinimumHeight), heightMeasureSpec));
        }

        protected override void OnDraw(Canvas canvas)
        {
            if (_drawable == null)
                return;
            _drawable.SetBounds(PaddingLeft, PaddingTop, Width - PaddingRight, Height - PaddingBottom);
            _drawable.Draw(canvas);
        }

        [Register("android/widget/ImageView$ScaleType", DoNotGenerateAcw = true)]
        public sealed class ScaleType : Java.Lang.Object
        {
            ScaleType() { }
            public static readonly ScaleType CenterCrop = new ScaleType();
            public static readonly ScaleType FitCenter = new ScaleType();
            public static readonly ScaleType FitXy = new ScaleType();
        }
    }

    /// <summary>Children stacked in the same box, placed by their gravity.</summary>
    [Register("android/widget/FrameLayout", DoNotGenerateAcw = true)]
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => new LayoutParams(p);
        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int maxW = 0, maxH = 0;
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                if (child.Visibility == ViewStates.Gone)
                    continue;
                MeasureChildWithMargins(child, widthMeasureSpec, 0, heightMeasureSpec, 0);
                var lp = (MarginLayoutParams)child.LayoutParameters;
                maxW = Math.Max(maxW, child.MeasuredWidth + lp.LeftMargin + lp.RightMargin);
                maxH = Math.Max(maxH, child.MeasuredHeight + lp.TopMargin + lp.BottomMargin);
            }
            maxW = Math.Max(maxW + PaddingLeft + PaddingRight, SuggestedMinimumWidth);
            maxH = Math.Max(maxH + PaddingTop + PaddingBottom, SuggestedMinimumHeight);
            SetMeasuredDimension(ResolveSize(maxW, widthMeasureSpec), ResolveSize(maxH, heightMeasureSpec));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            var parentLeft = PaddingLeft;
            var parentRight = r - l - PaddingRight;
            var parentTop = PaddingTop;
            var parentBottom = b - t - PaddingBottom;
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                if (child.Visibility == ViewStates.Gone)
                    continue;
                var lp = (LayoutParams)child.LayoutParameters;
                int w = child.MeasuredWidth, h = child.MeasuredHeight;
                var gravity = lp.Gravity == GravityFlags.NoGravity ? GravityFlags.Top | GravityFlags.Start : lp.Gravity;
                var x = Place(gravity & GravityFlags.HorizontalGravityMask, GravityFlags.CenterHorizontal, GravityFlags.Right, parentLeft + lp.LeftMargin, parentRight - lp.RightMargin, w);
                var y = Place((GravityFlags)((int)gravity & (int)GravityFlags.VerticalGravityMask), GravityFlags.CenterVertical, GravityFlags.Bottom, parentTop + lp.TopMargin, parentBottom - lp.BottomMargin, h);
                child.Layout(x, y, x + w, y + h);
            }
        }

        /// <summary>The start of a child along one axis; <paramref name="g"/> is the gravity masked to that axis.</summary>
        internal static int Place(GravityFlags g, GravityFlags center, GravityFlags end, int start, int stop, int size)
        {
            if (g == center)
                return start + (stop - start - size) / 2;
            if (g == end)
                return stop - size;
            return start;
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height)
            {
                Gravity = gravity;
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
                if (source is LayoutParams f)
                    Gravity = f.Gravity;
            }

            public GravityFlags Gravity { get; set; } = GravityFlags.NoGravity;
        }
    }

    /// <summary>Children in a row or column; extra space is shared out by weight.</summary>
    [Register("android/widget/LinearLayout", DoNotGenerateAcw = true)]
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Orientation Orientation { get; set; } = Orientation.Horizontal;
        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
            => Orientation == Orientation.Horizontal ? new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent) : new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => new LayoutParams(p);
        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var vertical = Orientation == Orientation.Vertical;
            int used = 0, cross = 0;
            float weights = 0;
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                if (child.Visibility == ViewStates.Gone)
                    continue;
                var lp = (LayoutParams)child.LayoutParameters;
                weights += lp.Weight;
                if (vertical)
                    MeasureChildWithMargins(child, widthMeasureSpec, 0, heightMeasureSpec, used);
                else
                    MeasureChildWithMargins(child, widthMeasureSpec, used, heightMeasureSpec, 0);
                used += vertical ? child.MeasuredHeight + lp.TopMargin + lp.BottomMargin : child.MeasuredWidth + lp.LeftMargin + lp.RightMargin;
                cross = Math.Max(cross, vertical ? child.MeasuredWidth + lp.LeftMargin + lp.RightMargin : child.MeasuredHeight + lp.TopMargin + lp.BottomMargin);
            }
            var mainSpec = vertical ? heightMeasureSpec : widthMeasureSpec;
            var padding = vertical ? PaddingTop + PaddingBottom : PaddingLeft + PaddingRight;
            var total = used + padding;
            if (weights > 0 && MeasureSpec.GetMode(mainSpec) != MeasureSpecMode.Unspecified)
            {
                var extra = MeasureSpec.GetSize(mainSpec) - total;
                var sum = weights;
                for (var i = 0; i < ChildCount; i++)
                {
                    var child = GetChildAt(i);
                    var lp = (LayoutParams)child.LayoutParameters;
                    if (child.Visibility == ViewStates.Gone || lp.Weight <= 0)
                        continue;
                    var size = Math.Max(0, (vertical ? child.MeasuredHeight : child.MeasuredWidth) + (int)(extra * lp.Weight / sum));
                    var crossSpec = GetChildMeasureSpec(vertical ? widthMeasureSpec : heightMeasureSpec, (vertical ? PaddingLeft + PaddingRight + lp.LeftMargin + lp.RightMargin : PaddingTop + PaddingBottom + lp.TopMargin + lp.BottomMargin), vertical ? lp.Width : lp.Height);
                    var mainChildSpec = MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.Exactly);
                    if (vertical)
                        child.Measure(crossSpec, mainChildSpec);
                    else
                        child.Measure(mainChildSpec, crossSpec);
                }
                total = MeasureSpec.GetSize(mainSpec);
            }
            var crossTotal = cross + (vertical ? PaddingLeft + PaddingRight : PaddingTop + PaddingBottom);
            if (vertical)
                SetMeasuredDimension(ResolveSize(Math.Max(crossTotal, SuggestedMinimumWidth), widthMeasureSpec), ResolveSize(Math.Max(total, SuggestedMinimumHeight), heightMeasureSpec));
            else
                SetMeasuredDimension(ResolveSize(Math.Max(total, SuggestedMinimumWidth), widthMeasureSpec), ResolveSize(Math.Max(crossTotal, SuggestedMinimumHeight), heightMeasureSpec));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            var vertical = Orientation == Orientation.Vertical;
            var pos = vertical ? PaddingTop : PaddingLeft;
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                if (child.Visibility == ViewStates.Gone)
                    continue;
                var lp = (LayoutParams)child.LayoutParameters;
                int w = child.MeasuredWidth, h = child.MeasuredHeight;
                // The layout's own Gravity is used here only as a fallback for each child on the
                // cross axis. Along the main axis children always start at the padding. Android's
                // LinearLayout also shifts the whole run of children by its gravity, for example
                // centering a short row.
                var g = lp.Gravity == GravityFlags.NoGravity ? Gravity : lp.Gravity;
                if (vertical)
                {
                    pos += lp.TopMargin;
                    var x = FrameLayout.Place(g & GravityFlags.HorizontalGravityMask, GravityFlags.CenterHorizontal, GravityFlags.Right, PaddingLeft + lp.LeftMargin, r - l - PaddingRight - lp.RightMargin, w);
                    child.Layout(x, pos, x + w, pos + h);
                    pos += h + lp.BottomMargin;
                }
                else
                {
                    pos += lp.LeftMargin;
                    var y = FrameLayout.Place((GravityFlags)((int)g & (int)GravityFlags.VerticalGravityMask), GravityFlags.CenterVertical, GravityFlags.Bottom, PaddingTop + lp.TopMargin, b - t - PaddingBottom - lp.BottomMargin, h);
                    child.Layout(pos, y, pos + w, y + h);
                    pos += w + lp.RightMargin;
                }
            }
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            public LayoutParams(int width, int height, float weight) : base(width, height)
            {
                Weight = weight;
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
                if (source is LayoutParams l)
                {
                    Weight = l.Weight;
                    Gravity = l.Gravity;
                }
            }

            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; } = GravityFlags.NoGravity;
        }
    }

    [Register("android/widget/RadioGroup", DoNotGenerateAcw = true)]
    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        protected RadioGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int CheckedRadioButtonId { get; private set; } = -1;

        /// <summary>
        /// Only a handler is attached. A RadioButton that is already checked when added does not
        /// become CheckedRadioButtonId, and other checked buttons are not cleared. Android's
        /// RadioGroup records such a button as the checked one when it is added.
        /// </summary>
        public override void OnViewAdded(View child)
        {
            if (child is RadioButton button)
                button.CheckedChange += (s, e) => { if (e.IsChecked) Check(button.Id); };
        }

        public void Check(int id)
        {
            // Check(-1) clears every button in the group, because no button Id is -1, and then
            // raises CheckedChange with -1. When a button becomes checked, its handler calls back
            // in here with the same id, and this early return stops the recursion.
            if (id == CheckedRadioButtonId)
                return;
            CheckedRadioButtonId = id;
            for (var i = 0; i < ChildCount; i++)
            {
                if (GetChildAt(i) is RadioButton b)
                    b.Checked = b.Id == id;
            }
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId)
            {
                CheckedId = checkedId;
            }

            public int CheckedId { get; }
        }
    }

    [Register("android/widget/BaseAdapter", DoNotGenerateAcw = true)]
    public abstract class BaseAdapter : Java.Lang.Object
    {
        readonly List<Android.Database.DataSetObserver> _observers = new List<Android.Database.DataSetObserver>();

        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual bool IsEnabled(int position) => true;

        /// <summary>
        /// These are internal here, so only ListView can register. Android exposes
        /// registerDataSetObserver and unregisterDataSetObserver publicly.
        /// </summary>
        internal void RegisterDataSetObserver(Android.Database.DataSetObserver observer) => _observers.Add(observer);
        internal void UnregisterDataSetObserver(Android.Database.DataSetObserver observer) => _observers.Remove(observer);

        public virtual void NotifyDataSetChanged()
        {
            foreach (var o in _observers.ToArray())
                o.OnChanged();
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => this[position] as Java.Lang.Object;
    }

    [Register("android/widget/AdapterView", DoNotGenerateAcw = true)]
    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        internal void PerformItemClick(View view, int position, long id) => ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));

        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        /// <summary>A long click on an item; true when a listener took it.</summary>
        internal bool PerformItemLongClick(int position)
        {
            var args = new ItemLongClickEventArgs(position);
            ItemLongClick?.Invoke(this, args);
            return args.Handled;
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(int position) => Position = position;

            public int Position { get; }
            public bool Handled { get; set; }
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    /// <summary>
    /// A vertical list of the adapter's rows. All rows are made on layout (no recycling); a tap on a row is an item click,
    /// a row held still for the long-press time an item long click (when that is taken, lifting the finger clicks nothing).
    /// </summary>
    [Register("android/widget/ListView", DoNotGenerateAcw = true)]
    public class ListView : AdapterView
    {
        BaseAdapter _adapter;
        readonly AdapterObserver _observer;
        float _downY;
        View _downRow;
        int _downPosition = -1;
        bool _dragging;
        readonly Android.OS.Handler _handler = new Android.OS.Handler(Android.OS.Looper.MainLooper);
        Action _longPress;
        bool _longPressed;

        public ListView(Context context) : base(context)
        {
            _observer = new AdapterObserver(this);
            Focusable = true;
        }

        protected ListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            _observer = new AdapterObserver(this);
        }

        public BaseAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter?.UnregisterDataSetObserver(_observer);
                _adapter = value;
                _adapter?.RegisterDataSetObserver(_observer);
                Populate();
            }
        }

        public Color CacheColorHint { get; set; }
        public int SelectorResource { get; private set; }
        public void SetSelector(int resID) => SelectorResource = resID;

        public void SetSelection(int position)
        {
            // Row tops are in the list's content, so the row's top becomes the top of the view, as far as the list can scroll.
            var row = GetChildAt(position);
            if (row != null)
                ScrollY = Math.Max(0, Math.Min(row.Top, ContentHeight - Height));
        }

        readonly List<View> _headers = new List<View>();

        /// <summary>Rows above the adapter's rows; item positions count them, as on Android.</summary>
        public int HeaderViewsCount => _headers.Count;

        public void AddHeaderView(View v)
        {
            _headers.Add(v);
            Populate();
        }

        public bool RemoveHeaderView(View v)
        {
            bool removed = _headers.Remove(v);
            Populate();
            return removed;
        }

        void Populate()
        {
            var old = new List<View>();
            for (var i = 0; i < ChildCount; i++)
                if (!_headers.Contains(GetChildAt(i)))
                    old.Add(GetChildAt(i));
            RemoveAllViews();
            var rows = new List<View>(_headers);
            // Each adapter row gets the old row at the same index as its convertView, whatever its
            // type. Android recycles views only between rows of the same view type.
            for (var i = 0; i < (_adapter?.Count ?? 0); i++)
                rows.Add(_adapter.GetView(i, i < old.Count ? old[i] : null, this));
            foreach (var row in rows)
            {
                if (row.Parent != null)
                    ((ViewGroup)row.Parent).RemoveView(row);
                AddView(row, -1, new ViewGroup.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent));
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var width = MeasureSpec.GetSize(widthMeasureSpec);
            var total = PaddingTop + PaddingBottom;
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                if (child.Visibility == ViewStates.Gone)
                    continue;
                // Every row is measured with an unspecified height, and all rows are laid out.
                // With a wrap-content height the list therefore grows to its full content, whereas
                // Android's ListView keeps to its bounds and builds only the visible rows.
                child.Measure(GetChildMeasureSpec(widthMeasureSpec, PaddingLeft + PaddingRight, LayoutParams.MatchParent),
                    GetChildMeasureSpec(MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified), 0, child.LayoutParameters.Height));
                total += child.MeasuredHeight;
            }
            SetMeasuredDimension(ResolveSize(Math.Max(width, SuggestedMinimumWidth), widthMeasureSpec), ResolveSize(total, heightMeasureSpec));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            var y = PaddingTop;
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                if (child.Visibility == ViewStates.Gone)
                    continue;
                child.Layout(PaddingLeft, y, r - l - PaddingRight, y + child.MeasuredHeight);
                y += child.MeasuredHeight;
            }
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // A drag scrolls the list instead of touching a row.
            if (ev.ActionMasked == MotionEventActions.Down)
            {
                _downY = ev.GetY();
                _dragging = false;
            }
            else if (ev.ActionMasked == MotionEventActions.Move && Math.Abs(ev.GetY() - _downY) > ViewConfiguration.TouchSlopDp * (Resources?.DisplayMetrics.Density ?? 1f))
            {
                _dragging = true;
            }
            return _dragging;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    _downY = e.GetY();
                    _downPosition = RowAt(e.GetY());
                    _downRow = GetChildAt(_downPosition);
                    _dragging = false;
                    _longPressed = false;
                    var held = _downPosition - _headers.Count;
                    if (_downRow != null && held >= 0 && held < (_adapter?.Count ?? 0) && _adapter.IsEnabled(held))
                    {
                        _longPress = () => _longPressed = PerformItemLongClick(_downPosition);
                        _handler.PostDelayed(_longPress, ViewConfiguration.LongPressTimeout);
                    }
                    return true;
                case MotionEventActions.Move:
                    var dy = _downY - e.GetY();
                    if (_dragging || Math.Abs(dy) > ViewConfiguration.TouchSlopDp * (Resources?.DisplayMetrics.Density ?? 1f))
                    {
                        _dragging = true;
                        _handler.RemoveCallbacks(_longPress);
                        ScrollY = (int)Math.Clamp(ScrollY + dy, 0, Math.Max(0, ContentHeight - Height));
                        _downY = e.GetY();
                    }
                    return true;
                case MotionEventActions.Up:
                    _handler.RemoveCallbacks(_longPress);
                    var item = _downPosition - _headers.Count;
                    if (!_dragging && !_longPressed && _downRow != null && _downPosition == RowAt(e.GetY()) && item >= 0 && item < (_adapter?.Count ?? 0) && _adapter.IsEnabled(item))
                        PerformItemClick(_downRow, _downPosition, _adapter.GetItemId(item));
                    _downRow = null;
                    return true;
            }
            return true;
        }

        int ContentHeight => ChildCount == 0 ? 0 : GetChildAt(ChildCount - 1).Bottom + PaddingBottom;

        int RowAt(float y)
        {
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                if (y + ScrollY >= child.Top && y + ScrollY < child.Bottom)
                    return i;
            }
            return -1;
        }

        sealed class AdapterObserver : Android.Database.DataSetObserver
        {
            readonly ListView _list;

            public AdapterObserver(ListView list)
            {
                _list = list;
            }

            public override void OnChanged() => _list.Populate();
        }
    }
}

namespace Android.Database
{
    [Register("android/database/DataSetObserver", DoNotGenerateAcw = true)]
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged() { }
    }
}
