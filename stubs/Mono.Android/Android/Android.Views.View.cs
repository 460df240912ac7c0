// Stand-in for Mono.Android's Android.Views.View and ViewGroup (Android is not available here): plain views that keep
// their properties, measure and lay out, take touches, and draw onto a Canvas when asked; nothing is shown on a screen.
// A view whose class is bound from Java (JavaWorld) hands touches, size changes and drawing to its Java side.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Application = Android.App.Application;

namespace Android.Views
{
    /// <summary>What a Java-side view (see Android.Runtime.JavaSideObject) answers for its managed peer.</summary>
    public interface IJavaViewSide
    {
        bool OnTouchEvent(MotionEvent e);
        void OnDraw(Canvas canvas);
        void OnSizeChanged(int w, int h, int oldw, int oldh);
    }

    public interface IViewParent : IJavaObject
    {
        void RequestLayout();
        bool IsLayoutRequested { get; }
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1073741824,
        AtMost = -2147483648,
    }

    public enum ImportantForAutofill
    {
        Auto = 0,
        Yes = 1,
        No = 2,
        YesExcludeDescendants = 4,
        NoExcludeDescendants = 8,
    }

    public enum DrawingCacheQuality
    {
        Auto = 0,
        Low = 524288,
        High = 1048576,
    }

    public enum TextAlignment
    {
        Inherit = 0,
        Gravity = 1,
        TextStart = 2,
        TextEnd = 3,
        Center = 4,
        ViewStart = 5,
        ViewEnd = 6,
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        Left = 3,
        Right = 5,
        Top = 48,
        Bottom = 80,
        CenterVertical = 16,
        CenterHorizontal = 1,
        Center = 17,
        FillVertical = 112,
        FillHorizontal = 7,
        Fill = 119,
        Start = 8388611,
        End = 8388613,
        HorizontalGravityMask = 7,
        VerticalGravityMask = 112,
    }

    [Register("android/view/View", DoNotGenerateAcw = true)]
    public class View : Java.Lang.Object
    {
        Context _context;
        ViewStates _visibility = ViewStates.Visible;
        ViewGroup.LayoutParams _layoutParams;
        ViewTreeObserver _observer;
        IOnTouchListener _touchListener;
        IOnClickListener _clickListener;
        TouchListenerImplementor _touchImplementor;
        ClickListenerImplementor _clickImplementor;
        Drawable _background;
        bool _layoutRequested = true;
        bool _enabled = true;
        int _measuredWidth;
        int _measuredHeight;

        public View(Context context)
        {
            _context = context;
        }

        /// <summary>
        /// The attribute set and style are ignored, so nothing declared in XML (id, padding,
        /// background and so on) reaches the view, where Android reads them in this constructor.
        /// </summary>
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }

        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>Called by a Java-side constructor to give its managed peer the context.</summary>
        internal void AttachContext(Context context) => _context ??= context;

        public Context Context => _context;
        public Resources Resources => (_context ?? Application.Context)?.Resources;

        public int Id { get; set; } = -1;
        public IViewParent Parent { get; internal set; }
        public string ContentDescription { get; set; }
        public const string AutofillHintUsername = "username";
        public const string AutofillHintPassword = "password";

        public ImportantForAutofill ImportantForAutofill { get; set; }
        public string[] AutofillHints { get; private set; }
        public void SetAutofillHints(params string[] autofillHints) => AutofillHints = autofillHints;
        public bool DrawingCacheEnabled { get; set; }
        public DrawingCacheQuality DrawingCacheQuality { get; set; }
        public TextAlignment TextAlignment { get; set; } = TextAlignment.Gravity;
        public float Alpha { get; set; } = 1f;
        public int ScrollX { get; set; }
        public int ScrollY { get; set; }
        public bool Clickable { get; set; }
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public bool Pressed { get; set; }
        public bool Selected { get; set; }
        public virtual bool Enabled
        {
            get => _enabled;
            set => _enabled = value;
        }

        public ViewStates Visibility
        {
            get => _visibility;
            set
            {
                if (_visibility == value)
                    return;
                var gone = value == ViewStates.Gone || _visibility == ViewStates.Gone;
                _visibility = value;
                if (gone)
                    RequestLayout();
            }
        }

        public ViewGroup.LayoutParams LayoutParameters
        {
            get => _layoutParams;
            // A null value is stored and still requests layout, where Android throws a
            // NullPointerException for null layout parameters.
            set
            {
                _layoutParams = value;
                RequestLayout();
            }
        }

        #region Geometry

        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;
        public int MeasuredWidth => _measuredWidth;
        public int MeasuredHeight => _measuredHeight;
        protected int SuggestedMinimumWidth => Math.Max(0, _background?.IntrinsicWidth ?? 0);
        protected int SuggestedMinimumHeight => Math.Max(0, _background?.IntrinsicHeight ?? 0);

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public virtual void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
            RequestLayout();
        }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // OnMeasure runs on every call with no caching, and nothing checks that it set a
            // measured size; Android throws an IllegalStateException when OnMeasure does not call
            // SetMeasuredDimension.
            OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(GetDefaultSize(SuggestedMinimumWidth, widthMeasureSpec), GetDefaultSize(SuggestedMinimumHeight, heightMeasureSpec));
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            _measuredWidth = measuredWidth;
            _measuredHeight = measuredHeight;
        }

        public static int GetDefaultSize(int size, int measureSpec)
        {
            switch (MeasureSpec.GetMode(measureSpec))
            {
                case MeasureSpecMode.AtMost:
                case MeasureSpecMode.Exactly:
                    return MeasureSpec.GetSize(measureSpec);
                default:
                    return size;
            }
        }

        public static int ResolveSize(int size, int measureSpec)
        {
            var specSize = MeasureSpec.GetSize(measureSpec);
            switch (MeasureSpec.GetMode(measureSpec))
            {
                case MeasureSpecMode.AtMost: return Math.Min(size, specSize);
                case MeasureSpecMode.Exactly: return specSize;
                default: return size;
            }
        }

        public void Layout(int l, int t, int r, int b)
        {
            int oldW = Width, oldH = Height;
            var changed = l != Left || t != Top || r != Right || b != Bottom;
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
            if (r - l != oldW || b - t != oldH)
                OnSizeChanged(r - l, b - t, oldW, oldH);
            _layoutRequested = false;
            // OnLayout runs on every call here, where Android skips it when the frame is unchanged
            // and no layout was requested.
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            JavaSide?.OnSizeChanged(w, h, oldw, oldh);
        }

        public bool IsLayoutRequested => _layoutRequested;

        public virtual void RequestLayout()
        {
            _layoutRequested = true;
            if (Parent != null && !Parent.IsLayoutRequested)
                Parent.RequestLayout();
            else if (Parent == null)
                AttachedWindow?.ScheduleTraversal();
        }

        public void GetWindowVisibleDisplayFrame(Rect outRect)
        {
            var root = RootView;
            // Gives the root view's own size at the origin, where Android gives the window's
            // visible area in screen coordinates, leaving out system bars and the on-screen
            // keyboard.
            outRect.Set(0, 0, root.Width, root.Height);
        }

        #endregion

        #region Tree

        public View RootView
        {
            get
            {
                View v = this;
                while (v.Parent is View p)
                    v = p;
                return v;
            }
        }

        public View FindViewById(int id) => id == -1 ? null : FindViewTraversal(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        internal Window AttachedWindow { get; set; }
        public bool IsAttachedToWindow => AttachedWindow != null;
        public IBinder WindowToken => AttachedWindow;

        internal virtual void DispatchAttachedToWindow(Window window)
        {
            AttachedWindow = window;
            if (_observer != null && Parent != null)
            {
                _observer.MergeInto(window.DecorView.ViewTreeObserver);
                _observer = null;
            }
            OnAttachedToWindow();
        }

        internal virtual void DispatchDetachedFromWindow()
        {
            OnDetachedFromWindow();
            AttachedWindow = null;
        }

        protected virtual void OnAttachedToWindow()
        {
        }

        protected virtual void OnDetachedFromWindow()
        {
        }

        internal virtual void DispatchConfigurationChanged(Configuration newConfig) => OnConfigurationChanged(newConfig);

        protected virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public ViewTreeObserver ViewTreeObserver
        {
            get
            {
                if (AttachedWindow != null && AttachedWindow.DecorView != this)
                    return AttachedWindow.DecorView.ViewTreeObserver;
                return _observer ??= new ViewTreeObserver();
            }
        }

        /// <summary>
        /// Called from ViewGroup.AddView, so a detached view's own observer is merged as soon as it
        /// gets a parent; Android keeps it separate until the view is attached to a window.
        /// </summary>
        internal void MergeObserverInto(View parent)
        {
            if (_observer == null)
                return;
            _observer.MergeInto(parent.ViewTreeObserver);
            _observer = null;
        }

        public bool Post(Action action) => new Handler(Looper.MainLooper).Post(action);
        public bool Post(Java.Lang.IRunnable action) => new Handler(Looper.MainLooper).Post(action);

        #endregion

        #region Drawing

        public Drawable Background
        {
            get => _background;
            // Setting a background only stores it, where Android also applies the drawable's
            // padding and requests layout when its size changes.
            set => _background = value;
        }

        public void SetBackground(Drawable background) => _background = background;
        public void SetBackgroundColor(Color color) => _background = new ColorDrawable(color);
        public ColorStateList BackgroundTintList { get; set; }
        public void SetBackgroundResource(int resid) => _background = resid == 0 ? null : new ResourceDrawable(resid);

        /// <summary>
        /// Does nothing, where Android marks the view for redrawing; here a view is drawn only when
        /// Draw is called on it or on an ancestor.
        /// </summary>
        public void Invalidate()
        {
        }

        /// <summary>Draws the view and its children onto the canvas (background, content, children).</summary>
        public virtual void Draw(Canvas canvas)
        {
            if (_background != null)
            {
                _background.SetBounds(0, 0, Width, Height);
                _background.Draw(canvas);
            }
            OnDraw(canvas);
            DispatchDraw(canvas);
        }

        protected virtual void OnDraw(Canvas canvas)
        {
            JavaSide?.OnDraw(canvas);
        }

        protected virtual void DispatchDraw(Canvas canvas)
        {
        }

        #endregion

        #region Touch

        IJavaViewSide JavaSide => Handle == IntPtr.Zero ? null : JavaWorld.JavaSideOf(Handle) as IJavaViewSide;

        public void SetOnTouchListener(IOnTouchListener l) => _touchListener = l;

        public void SetOnClickListener(IOnClickListener l)
        {
            if (l != null)
                Clickable = true;
            _clickListener = l;
        }


        public event EventHandler<TouchEventArgs> Touch
        {
            add
            {
                if (_touchImplementor == null || _touchListener != _touchImplementor)
                {
                    _touchImplementor = new TouchListenerImplementor(this);
                    SetOnTouchListener(_touchImplementor);
                }
                _touchImplementor.Handler += value;
            }
            remove
            {
                if (_touchImplementor == null)
                    return;
                _touchImplementor.Handler -= value;
                if (_touchImplementor.Handler == null && _touchListener == _touchImplementor)
                    SetOnTouchListener(null);
            }
        }

        public event EventHandler Click
        {
            add
            {
                if (_clickImplementor == null || _clickListener != _clickImplementor)
                {
                    _clickImplementor = new ClickListenerImplementor(this);
                    SetOnClickListener(_clickImplementor);
                }
                _clickImplementor.Handler += value;
            }
            remove
            {
                if (_clickImplementor == null)
                    return;
                _clickImplementor.Handler -= value;
                if (_clickImplementor.Handler == null && _clickListener == _clickImplementor)
                    SetOnClickListener(null);
            }
        }

        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (_touchListener != null && _enabled && _touchListener.OnTouch(this, e))
                return true;
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            var java = JavaSide;
            if (java != null)
                return java.OnTouchEvent(e);
            if (!Clickable)
                return false;
            if (!_enabled)
                return true;
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    Pressed = true;
                    break;
                case MotionEventActions.Move:
                    // Pressed is dropped as soon as the touch leaves the view's bounds, with none
                    // of the touch slop Android allows, and the click below runs at once rather
                    // than being posted as Android does.
                    if (e.GetX() < 0 || e.GetY() < 0 || e.GetX() >= Width || e.GetY() >= Height)
                        Pressed = false;
                    break;
                case MotionEventActions.Up:
                    if (Pressed)
                    {
                        Pressed = false;
                        PerformClick();
                    }
                    break;
                case MotionEventActions.Cancel:
                    Pressed = false;
                    break;
            }
            return true;
        }

        /// <summary>
        /// Only the listener runs, where Android also plays the click sound and sends an
        /// accessibility event.
        /// </summary>
        public virtual bool PerformClick()
        {
            if (_clickListener == null)
                return false;
            _clickListener.OnClick(this);
            return true;
        }

        #endregion

        #region Focus

        public bool IsFocused { get; private set; }
        public virtual bool HasFocus => IsFocused;

        public bool RequestFocus()
        {
            // Only the focusable flags are checked, where Android also refuses a view that is not
            // visible or not enabled, and a ViewGroup here takes focus itself instead of passing
            // it to a descendant. Calling this on the focused view clears and regains its focus,
            // raising FocusChange twice, where Android changes nothing.
            if (!Focusable && !FocusableInTouchMode)
                return false;
            (RootView as ViewGroup)?.ClearFocusedDescendant();
            IsFocused = true;
            OnFocusChanged(true);
            return true;
        }

        public void ClearFocus()
        {
            if (!IsFocused)
                return;
            IsFocused = false;
            OnFocusChanged(false);
        }

        internal virtual void OnFocusChanged(bool gainFocus)
        {
            FocusChange?.Invoke(this, new FocusChangeEventArgs(gainFocus));
        }

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        #endregion

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        [Register("android/view/View$OnTouchListener", "", "Android.Views.View/IOnTouchListenerInvoker")]
        public interface IOnTouchListener : IJavaObject
        {
            bool OnTouch(View v, MotionEvent e);
        }

        [Register("android/view/View$OnClickListener", "", "Android.Views.View/IOnClickListenerInvoker")]
        public interface IOnClickListener : IJavaObject
        {
            void OnClick(View v);
        }

        sealed class TouchListenerImplementor : Java.Lang.Object, IOnTouchListener
        {
            readonly object _sender;
            public EventHandler<TouchEventArgs> Handler;

            public TouchListenerImplementor(object sender)
            {
                _sender = sender;
            }

            public bool OnTouch(View v, MotionEvent e)
            {
                var h = Handler;
                if (h == null)
                    return false;
                var args = new TouchEventArgs(true, e);
                h(_sender, args);
                return args.Handled;
            }
        }

        sealed class ClickListenerImplementor : Java.Lang.Object, IOnClickListener
        {
            readonly object _sender;
            public EventHandler Handler;

            public ClickListenerImplementor(object sender)
            {
                _sender = sender;
            }

            public void OnClick(View v) => Handler?.Invoke(_sender, EventArgs.Empty);
        }

        public static class MeasureSpec
        {
            const int ModeMask = unchecked((int)0xC0000000);

            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int)mode & ModeMask);
            public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;
            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ModeMask);
        }
    }

    public static class ViewConfiguration
    {
        public static int DoubleTapTimeout => 300;
        public static int LongPressTimeout => 400;
        public static int TouchSlopDp => 8;
    }

    [Register("android/view/ViewGroup", DoNotGenerateAcw = true)]
    public abstract class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new List<View>();
        View _touchTarget;
        bool _disallowIntercept;

        protected ViewGroup(Context context) : base(context) { }
        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool ClipToPadding { get; private set; } = true;
        public void SetClipToPadding(bool clipToPadding) => ClipToPadding = clipToPadding;

        public int ChildCount => _children.Count;
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;
        public int IndexOfChild(View child) => _children.IndexOf(child);

        public void AddView(View child) => AddView(child, -1);

        public void AddView(View child, int index)
        {
            var lp = child.LayoutParameters ?? GenerateDefaultLayoutParams();
            AddView(child, index, lp);
        }

        public void AddView(View child, int width, int height)
        {
            var lp = GenerateDefaultLayoutParams();
            lp.Width = width;
            lp.Height = height;
            AddView(child, -1, lp);
        }

        public void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            // Throws InvalidOperationException where Android throws IllegalStateException with
            // this message.
            if (child.Parent != null)
                throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            if (!CheckLayoutParams(@params))
                @params = GenerateLayoutParams(@params);
            child.LayoutParameters = @params;
            // An index past the end appends here, where Android throws IndexOutOfBoundsException;
            // a negative index appends in both.
            if (index < 0 || index > _children.Count)
                _children.Add(child);
            else
                _children.Insert(index, child);
            child.Parent = this;
            child.MergeObserverInto(this);
            OnViewAdded(child);
            if (AttachedWindow != null)
                child.DispatchAttachedToWindow(AttachedWindow);
            RequestLayout();
        }

        public virtual void RemoveView(View view)
        {
            var i = _children.IndexOf(view);
            if (i >= 0)
                RemoveViewAt(i);
        }

        public virtual void RemoveViewAt(int index)
        {
            var child = _children[index];
            if (child == _touchTarget)
                _touchTarget = null;
            if (child.IsFocused)
                child.ClearFocus();
            if (child.AttachedWindow != null)
                child.DispatchDetachedFromWindow();
            _children.RemoveAt(index);
            child.Parent = null;
            OnViewRemoved(child);
            RequestLayout();
        }

        public virtual void RemoveAllViews()
        {
            while (_children.Count > 0)
                RemoveViewAt(_children.Count - 1);
        }

        public virtual void OnViewAdded(View child)
        {
        }

        public virtual void OnViewRemoved(View child)
        {
        }

        public virtual void ChildDrawableStateChanged(View child)
        {
        }

        public void BringChildToFront(View child)
        {
            if (_children.Remove(child))
            {
                _children.Add(child);
                RequestLayout();
            }
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in _children)
            {
                var v = child.FindViewTraversal(id);
                if (v != null)
                    return v;
            }
            return null;
        }

        internal void ClearFocusedDescendant()
        {
            ClearFocus();
            foreach (var child in _children.ToArray())
            {
                if (child is ViewGroup g)
                    g.ClearFocusedDescendant();
                else
                    child.ClearFocus();
            }
        }

        public override bool HasFocus => IsFocused || _children.Exists(c => c.HasFocus);

        internal override void DispatchAttachedToWindow(Window window)
        {
            base.DispatchAttachedToWindow(window);
            foreach (var child in _children.ToArray())
                child.DispatchAttachedToWindow(window);
        }

        internal override void DispatchDetachedFromWindow()
        {
            foreach (var child in _children.ToArray())
                child.DispatchDetachedFromWindow();
            base.DispatchDetachedFromWindow();
        }

        internal override void DispatchConfigurationChanged(Configuration newConfig)
        {
            base.DispatchConfigurationChanged(newConfig);
            foreach (var child in _children.ToArray())
                child.DispatchConfigurationChanged(newConfig);
        }

        protected abstract override void OnLayout(bool changed, int l, int t, int r, int b);

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        protected virtual LayoutParams GenerateLayoutParams(LayoutParams p) => p;
        protected virtual bool CheckLayoutParams(LayoutParams p) => p != null;

        protected virtual void MeasureChild(View child, int parentWidthMeasureSpec, int parentHeightMeasureSpec)
        {
            var lp = child.LayoutParameters;
            child.Measure(GetChildMeasureSpec(parentWidthMeasureSpec, PaddingLeft + PaddingRight, lp.Width),
                GetChildMeasureSpec(parentHeightMeasureSpec, PaddingTop + PaddingBottom, lp.Height));
        }

        protected virtual void MeasureChildWithMargins(View child, int parentWidthMeasureSpec, int widthUsed, int parentHeightMeasureSpec, int heightUsed)
        {
            var lp = child.LayoutParameters;
            var m = lp as MarginLayoutParams;
            child.Measure(GetChildMeasureSpec(parentWidthMeasureSpec, PaddingLeft + PaddingRight + (m?.LeftMargin ?? 0) + (m?.RightMargin ?? 0) + widthUsed, lp.Width),
                GetChildMeasureSpec(parentHeightMeasureSpec, PaddingTop + PaddingBottom + (m?.TopMargin ?? 0) + (m?.BottomMargin ?? 0) + heightUsed, lp.Height));
        }

        /// <summary>The measure spec for a child from the parent's spec, the space used and the child's wanted size.</summary>
        public static int GetChildMeasureSpec(int spec, int padding, int childDimension)
        {
            var specMode = MeasureSpec.GetMode(spec);
            var size = Math.Max(0, MeasureSpec.GetSize(spec) - padding);
            if (childDimension >= 0)
                return MeasureSpec.MakeMeasureSpec(childDimension, MeasureSpecMode.Exactly);
            if (childDimension == LayoutParams.MatchParent)
                return specMode == MeasureSpecMode.Unspecified ? MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified) : MeasureSpec.MakeMeasureSpec(size, specMode);
            // Any other negative childDimension is treated as WrapContent here, where Android
            // gives a size of 0 with mode Unspecified.
            return specMode == MeasureSpecMode.Unspecified ? MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified) : MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.AtMost);
        }

        protected override void DispatchDraw(Canvas canvas)
        {
            foreach (var child in _children.ToArray())
            {
                if (child.Visibility != ViewStates.Visible)
                    continue;
                var save = canvas.Save();
                canvas.Translate(child.Left - ScrollX, child.Top - ScrollY);
                // Each child is clipped to its own bounds only; ClipToPadding is stored but not
                // used here, where Android clips children to the parent's padding area when it is
                // true.
                canvas.ClipRect(0, 0, child.Width, child.Height);
                child.Draw(canvas);
                canvas.RestoreToCount(save);
            }
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
            _disallowIntercept = disallowIntercept;
            Parent?.RequestDisallowInterceptTouchEvent(disallowIntercept);
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            var action = e.ActionMasked;
            if (action == MotionEventActions.Down)
            {
                _touchTarget = null;
                _disallowIntercept = false;
                if (!OnInterceptTouchEvent(e))
                {
                    for (var i = _children.Count - 1; i >= 0; i--)
                    {
                        var child = _children[i];
                        if (child.Visibility != ViewStates.Visible)
                            continue;
                        if (!Hit(child, e.GetX(), e.GetY()))
                            continue;
                        if (DispatchToChild(child, e))
                        {
                            _touchTarget = child;
                            return true;
                        }
                    }
                }
                return base.DispatchTouchEvent(e);
            }

            if (_touchTarget != null)
            {
                var target = _touchTarget;
                if (!_disallowIntercept && OnInterceptTouchEvent(e))
                {
                    _touchTarget = null;
                    var cancel = MotionEvent.Obtain(e);
                    cancel.Action = MotionEventActions.Cancel;
                    DispatchToChild(target, cancel);
                    return true;
                }
                var handled = DispatchToChild(target, e);
                if (action == MotionEventActions.Up || action == MotionEventActions.Cancel)
                    _touchTarget = null;
                return handled;
            }
            return base.DispatchTouchEvent(e);
        }

        bool Hit(View child, float x, float y)
        {
            var cx = x + ScrollX - child.Left;
            var cy = y + ScrollY - child.Top;
            return cx >= 0 && cy >= 0 && cx < child.Width && cy < child.Height;
        }

        bool DispatchToChild(View child, MotionEvent e)
        {
            var copy = MotionEvent.Obtain(e);
            copy.OffsetLocation(ScrollX - child.Left, ScrollY - child.Top);
            return child.DispatchTouchEvent(copy);
        }

        [Register("android/view/ViewGroup$LayoutParams", DoNotGenerateAcw = true)]
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        [Register("android/view/ViewGroup$MarginLayoutParams", DoNotGenerateAcw = true)]
        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }

            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams m)
                    SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
            }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }
}
