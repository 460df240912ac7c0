// Stand-in for Mono.Android's Android.Views (Android is not available here): touch and key events, the view tree
// observer, layout inflation from the app's layout XML, gestures, windows and the stand-in display.
// Only the members the code uses.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        Outside = 4,
        PointerDown = 5,
        PointerUp = 6,
        Mask = 255,
    }

    [Flags]
    public enum MetaKeyStates
    {
        None = 0,
        ShiftOn = 1,
        AltOn = 2,
        CtrlOn = 4096,
    }

    [Register("android/view/MotionEvent", DoNotGenerateAcw = true)]
    public sealed class MotionEvent : Java.Lang.Object
    {
        MotionEvent() { }

        public MotionEventActions Action { get; set; }
        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
        public long DownTime { get; private set; }
        public long EventTime { get; private set; }
        public MetaKeyStates MetaState { get; private set; }
        public float RawX { get; private set; }
        public float RawY { get; private set; }
        float _x;
        float _y;

        public float GetX() => _x;
        public float GetY() => _y;
        /// <summary>
        /// The pointer index is ignored, so every index gives the event's single X (and GetY below
        /// its single Y). Android's MotionEvent keeps coordinates per pointer, so multi-touch
        /// gestures cannot be read from this stub.
        /// </summary>
        public float GetX(int pointerIndex) => _x;
        public float GetY(int pointerIndex) => _y;

        /// <summary>A new touch event at (x, y) in the coordinates of the view it is dispatched to.</summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState)
            => new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, _x = x, _y = y, RawX = x, RawY = y, MetaState = metaState };

        public static MotionEvent Obtain(MotionEvent other)
            => new MotionEvent { DownTime = other.DownTime, EventTime = other.EventTime, Action = other.Action, _x = other._x, _y = other._y, RawX = other.RawX, RawY = other.RawY, MetaState = other.MetaState };

        public void OffsetLocation(float deltaX, float deltaY)
        {
            _x += deltaX;
            _y += deltaY;
        }

        /// <summary>
        /// Does nothing in this stub. Android returns the event to a shared pool, and the caller
        /// must not touch it afterwards. Here the object stays usable.
        /// </summary>
        public void Recycle()
        {
        }

        public override string ToString() => "MotionEvent { action=" + Action + ", x=" + _x + ", y=" + _y + ", eventTime=" + EventTime + " }";
    }

    public enum Keycode
    {
        Unknown = 0,
        Back = 4,
        Tab = 61,
        Enter = 66,
        Del = 67,
        Menu = 82,
        Escape = 111,
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
    }

    [Register("android/view/KeyEvent", DoNotGenerateAcw = true)]
    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    [Register("android/view/ViewTreeObserver", DoNotGenerateAcw = true)]
    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        List<IOnGlobalLayoutListener> _globalLayout = new List<IOnGlobalLayoutListener>();
        EventHandler _globalLayoutEvent;

        internal ViewTreeObserver() { }

        public bool IsAlive { get; private set; } = true;

        void CheckAlive()
        {
            if (!IsAlive)
                throw new InvalidOperationException("This ViewTreeObserver is not alive, call getViewTreeObserver() again");
        }

        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener)
        {
            CheckAlive();
            _globalLayout.Add(listener);
        }

        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener victim)
        {
            CheckAlive();
            _globalLayout.Remove(victim);
        }

        public event EventHandler GlobalLayout
        {
            add { CheckAlive(); _globalLayoutEvent += value; }
            remove { _globalLayoutEvent -= value; }
        }

        public void DispatchOnGlobalLayout()
        {
            foreach (var l in _globalLayout.ToArray())
                l.OnGlobalLayout();
            _globalLayoutEvent?.Invoke(this, EventArgs.Empty);
        }

        internal void MergeInto(ViewTreeObserver target)
        {
            if (target == this)
                return;
            target._globalLayout.AddRange(_globalLayout);
            target._globalLayoutEvent += _globalLayoutEvent;
            _globalLayout = new List<IOnGlobalLayoutListener>();
            _globalLayoutEvent = null;
            IsAlive = false;
        }

        [Register("android/view/ViewTreeObserver$OnGlobalLayoutListener", "", "Android.Views.ViewTreeObserver/IOnGlobalLayoutListenerInvoker")]
        public interface IOnGlobalLayoutListener : IJavaObject
        {
            void OnGlobalLayout();
        }
    }

    /// <summary>Makes views from layout ids: the layout XML the app packs (see ResourceTable).</summary>
    [Register("android/view/LayoutInflater", DoNotGenerateAcw = true)]
    public class LayoutInflater : Java.Lang.Object
    {
        protected LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        /// <summary>
        /// Builds a new inflater on every call. Android's LayoutInflater.from instead asks the
        /// context for its layout inflater service.
        /// </summary>
        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = ResourceTable.Inflate(Context, resource, root);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }
    }

    [Register("android/view/GestureDetector", DoNotGenerateAcw = true)]
    public class GestureDetector : Java.Lang.Object
    {
        readonly IOnGestureListener _listener;
        readonly IOnDoubleTapListener _doubleTapListener;
        readonly Handler _handler;
        readonly float _slop;
        MotionEvent _down;
        MotionEvent _previousUp;
        bool _stillTap;
        bool _isDoubleTap;
        bool _inLongPress;
        Action _tapConfirm;
        Action _longPress;

        public GestureDetector(Context context, IOnGestureListener listener)
        {
            _listener = listener;
            _doubleTapListener = listener as IOnDoubleTapListener;
            _handler = new Handler(Looper.MyLooper() ?? Looper.MainLooper);
            _slop = ViewConfiguration.TouchSlopDp * (context?.Resources?.DisplayMetrics.Density ?? 1f);
        }

        public GestureDetector(IOnGestureListener listener) : this(null, listener) { }

        public bool IsLongpressEnabled { get; set; } = true;

        public bool OnTouchEvent(MotionEvent ev)
        {
            var handled = false;
            switch (ev.ActionMasked)
            {
                case MotionEventActions.Down:
                    if (_doubleTapListener != null)
                    {
                        var pending = _tapConfirm != null;
                        CancelTapConfirm();
                        // A second tap counts as a double tap when the new down lies within touch
                        // slop of the previous up. Android compares the first and second downs
                        // against a separate, larger double-tap slop.
                        if (pending && _previousUp != null && ev.EventTime - _previousUp.EventTime <= ViewConfiguration.DoubleTapTimeout && Near(_previousUp, ev))
                        {
                            _isDoubleTap = true;
                            handled |= _doubleTapListener.OnDoubleTap(_down ?? ev);
                            handled |= _doubleTapListener.OnDoubleTapEvent(ev);
                        }
                    }
                    _down = MotionEvent.Obtain(ev);
                    _stillTap = true;
                    _inLongPress = false;
                    if (IsLongpressEnabled)
                    {
                        var down = _down;
                        _longPress = () => { _longPress = null; _inLongPress = true; _stillTap = false; _listener.OnLongPress(down); };
                        _handler.PostDelayed(_longPress, ViewConfiguration.LongPressTimeout);
                    }
                    handled |= _listener.OnDown(ev);
                    break;
                case MotionEventActions.Move:
                    if (_isDoubleTap)
                        handled |= _doubleTapListener.OnDoubleTapEvent(ev);
                    else if (_down != null && (_stillTap ? !Near(_down, ev) : true))
                    {
                        _stillTap = false;
                        CancelLongPress();
                        // The distances run from the first down to the current event, so they grow
                        // over the whole drag. Android's onScroll passes the distance moved since
                        // the previous onScroll call.
                        handled |= _listener.OnScroll(_down, ev, _down.GetX() - ev.GetX(), _down.GetY() - ev.GetY());
                    }
                    break;
                case MotionEventActions.Up:
                    CancelLongPress();
                    if (_isDoubleTap)
                        handled |= _doubleTapListener.OnDoubleTapEvent(ev);
                    else if (_inLongPress)
                        _inLongPress = false;
                    else if (_stillTap)
                    {
                        handled |= _listener.OnSingleTapUp(ev);
                        if (_doubleTapListener != null)
                        {
                            var down = _down;
                            _tapConfirm = () => { _tapConfirm = null; _doubleTapListener.OnSingleTapConfirmed(down); };
                            _handler.PostDelayed(_tapConfirm, ViewConfiguration.DoubleTapTimeout);
                        }
                    }
                    _previousUp = MotionEvent.Obtain(ev);
                    _isDoubleTap = false;
                    break;
                case MotionEventActions.Cancel:
                    CancelLongPress();
                    CancelTapConfirm();
                    _isDoubleTap = false;
                    _stillTap = false;
                    break;
            }
            return handled;
        }

        bool Near(MotionEvent a, MotionEvent b)
        {
            var dx = a.GetX() - b.GetX();
            var dy = a.GetY() - b.GetY();
            return dx * dx + dy * dy <= _slop * _slop;
        }

        void CancelTapConfirm()
        {
            if (_tapConfirm != null)
                _handler.RemoveCallbacks(_tapConfirm);
            _tapConfirm = null;
        }

        void CancelLongPress()
        {
            if (_longPress != null)
                _handler.RemoveCallbacks(_longPress);
            _longPress = null;
        }

        /// <summary>
        /// Only four callbacks are declared. Android's OnGestureListener also has OnShowPress and
        /// OnFling, so this stub never reports a fling or a show-press.
        /// </summary>
        [Register("android/view/GestureDetector$OnGestureListener", "", "")]
        public interface IOnGestureListener : IJavaObject
        {
            bool OnDown(MotionEvent e);
            void OnLongPress(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            bool OnSingleTapUp(MotionEvent e);
        }

        [Register("android/view/GestureDetector$OnDoubleTapListener", "", "")]
        public interface IOnDoubleTapListener : IJavaObject
        {
            bool OnDoubleTap(MotionEvent e);
            bool OnDoubleTapEvent(MotionEvent e);
            bool OnSingleTapConfirmed(MotionEvent e);
        }

        [Register("android/view/GestureDetector$SimpleOnGestureListener", DoNotGenerateAcw = true)]
        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener, IOnDoubleTapListener
        {
            public virtual bool OnDown(MotionEvent e) => false;
            public virtual void OnLongPress(MotionEvent e) { }
            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;
            public virtual bool OnSingleTapUp(MotionEvent e) => false;
            public virtual bool OnDoubleTap(MotionEvent e) => false;
            public virtual bool OnDoubleTapEvent(MotionEvent e) => false;
            public virtual bool OnSingleTapConfirmed(MotionEvent e) => false;
        }
    }

    [Register("android/view/ContextThemeWrapper", DoNotGenerateAcw = true)]
    public class ContextThemeWrapper : ContextWrapper
    {
        Resources.Theme _theme;

        public ContextThemeWrapper() : base(null) { }
        public ContextThemeWrapper(Context @base, int themeResId) : base(@base)
        {
            ThemeResId = themeResId;
        }

        protected ContextThemeWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int ThemeResId { get; private set; }

        public virtual void SetTheme(int resid)
        {
            ThemeResId = resid;
        }

        /// <summary>
        /// The theme is created empty on first read and ThemeResId is never applied to it. A later
        /// SetTheme therefore changes nothing here, whereas Android's ContextThemeWrapper applies
        /// the theme resource to the theme it returns.
        /// </summary>
        public override Resources.Theme Theme => _theme ??= Resources.NewTheme();
    }

    /// <summary>
    /// An activity's window: a decor view holding the content frame (Android.Resource.Id.Content). The host lays it out
    /// at the stand-in screen size; layout requests schedule that pass on the main looper.
    /// </summary>
    [Register("android/view/Window", DoNotGenerateAcw = true)]
    public class Window : Java.Lang.Object, IBinder
    {
        readonly Android.Widget.FrameLayout _decor;
        readonly Android.Widget.FrameLayout _content;
        bool _traversalScheduled;

        public Window(Context context)
        {
            Context = context;
            _decor = new Android.Widget.FrameLayout(context) { LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent) };
            _content = new Android.Widget.FrameLayout(context) { Id = Android.Resource.Id.Content };
            _decor.AddView(_content, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public Context Context { get; }
        public View DecorView => _decor;
        public ViewGroup ContentFrame => _content;

        public View FindViewById(int id) => _decor.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => _decor.FindViewById<T>(id);

        public bool SuperDispatchTouchEvent(MotionEvent e) => _decor.DispatchTouchEvent(e);

        internal void Attach()
        {
            if (!_decor.IsAttachedToWindow)
                _decor.DispatchAttachedToWindow(this);
            PerformLayout();
        }

        internal void Detach()
        {
            if (_decor.IsAttachedToWindow)
                _decor.DispatchDetachedFromWindow();
        }

        internal void ScheduleTraversal()
        {
            if (_traversalScheduled || !_decor.IsAttachedToWindow)
                return;
            _traversalScheduled = true;
            new Handler(Looper.MainLooper).Post(PerformLayout);
        }

        /// <summary>Measures and lays out the decor view at the screen size, then tells the global layout listeners.</summary>
        public void PerformLayout()
        {
            _traversalScheduled = false;
            var metrics = Context.Resources.DisplayMetrics;
            _decor.Measure(View.MeasureSpec.MakeMeasureSpec(metrics.WidthPixels, MeasureSpecMode.Exactly),
                View.MeasureSpec.MakeMeasureSpec(metrics.HeightPixels, MeasureSpecMode.Exactly));
            _decor.Layout(0, 0, metrics.WidthPixels, metrics.HeightPixels);
            _decor.ViewTreeObserver.DispatchOnGlobalLayout();
        }

        internal void DispatchConfigurationChanged(Configuration newConfig) => _decor.DispatchConfigurationChanged(newConfig);
    }

    public interface IWindowManager : IJavaObject
    {
        Display DefaultDisplay { get; }
        WindowMetrics CurrentWindowMetrics { get; }
    }

    [Register("android/view/WindowManagerImpl", DoNotGenerateAcw = true)]
    public sealed class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
        public WindowMetrics CurrentWindowMetrics => new WindowMetrics();
    }

    /// <summary>The stand-in screen (env STANDIN_SCREEN), with a 24 dp status bar and a 48 dp navigation bar.</summary>
    [Register("android/view/Display", DoNotGenerateAcw = true)]
    public sealed class Display : Java.Lang.Object
    {
        internal const int StatusBarDp = 24;
        internal const int NavigationBarDp = 48;

        /// <summary>The size apps may use: the screen less the system bars.</summary>
        public void GetMetrics(DisplayMetrics outMetrics)
        {
            outMetrics.SetTo(Application.Context.Resources.DisplayMetrics);
            outMetrics.HeightPixels -= (int)(NavigationBarDp * outMetrics.Density);
        }

        public void GetRealSize(Point outSize)
        {
            var m = Application.Context.Resources.DisplayMetrics;
            outSize.Set(m.WidthPixels, m.HeightPixels);
        }

    }

    [Register("android/view/WindowMetrics", DoNotGenerateAcw = true)]
    public sealed class WindowMetrics : Java.Lang.Object
    {
        internal WindowMetrics()
        {
            var m = Application.Context.Resources.DisplayMetrics;
            Bounds = new Rect(0, 0, m.WidthPixels, m.HeightPixels);
            WindowInsets = new WindowInsets(Insets.Of(0, (int)(Display.StatusBarDp * m.Density), 0, (int)(Display.NavigationBarDp * m.Density)));
        }

        public Rect Bounds { get; }
        public WindowInsets WindowInsets { get; }
    }

    [Register("android/view/WindowInsets", DoNotGenerateAcw = true)]
    public sealed class WindowInsets : Java.Lang.Object
    {
        readonly Insets _systemBars;

        internal WindowInsets(Insets systemBars)
        {
            _systemBars = systemBars;
        }

        public Insets GetInsetsIgnoringVisibility(int typeMask)
        {
            int top = 0, bottom = 0;
            if ((typeMask & Type.StatusBars()) != 0)
                top = _systemBars.Top;
            if ((typeMask & Type.NavigationBars()) != 0)
                bottom = _systemBars.Bottom;
            return Insets.Of(0, top, 0, bottom);
        }

        public static class Type
        {
            public static int StatusBars() => 1;
            public static int NavigationBars() => 2;
            public static int SystemBars() => 7;
        }
    }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        bool IsChecked { get; }
        bool IsEnabled { get; }
        bool IsVisible { get; }
        IMenuItem SetIcon(Drawable icon);
        IMenuItem SetChecked(bool @checked);
        IMenuItem SetEnabled(bool enabled);
    }

    public interface IMenu : IJavaObject
    {
        IMenuItem Add(int groupId, int itemId, int order, Java.Lang.ICharSequence title);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        void Clear();
    }

    /// <summary>A plain menu: items in order.</summary>
    public class Menu : Java.Lang.Object, IMenu
    {
        readonly List<MenuItem> _items = new List<MenuItem>();

        public event EventHandler Changed;

        public int Size() => _items.Count;
        public IMenuItem GetItem(int index) => _items[index];
        public IMenuItem FindItem(int id) => _items.Find(i => i.ItemId == id);

        public IMenuItem Add(int groupId, int itemId, int order, Java.Lang.ICharSequence title)
        {
            var item = new MenuItem(this, groupId, itemId, order, title);
            var at = _items.FindIndex(i => i.Order > order);
            if (at < 0)
                _items.Add(item);
            else
                _items.Insert(at, item);
            OnChanged();
            return item;
        }

        public IMenuItem Add(int groupId, int itemId, int order, string title) => Add(groupId, itemId, order, new Java.Lang.String(title));

        public void Clear()
        {
            _items.Clear();
            OnChanged();
        }

        internal void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        sealed class MenuItem : Java.Lang.Object, IMenuItem
        {
            readonly Menu _menu;

            public MenuItem(Menu menu, int groupId, int itemId, int order, Java.Lang.ICharSequence title)
            {
                _menu = menu;
                GroupId = groupId;
                ItemId = itemId;
                Order = order;
                TitleFormatted = title;
            }

            public int ItemId { get; }
            public int GroupId { get; }
            public int Order { get; }
            public Java.Lang.ICharSequence TitleFormatted { get; private set; }
            public Drawable Icon { get; private set; }
            public bool IsChecked { get; private set; }
            public bool IsEnabled { get; private set; } = true;
            public bool IsVisible { get; private set; } = true;

            public IMenuItem SetIcon(Drawable icon) { Icon = icon; _menu.OnChanged(); return this; }
            public IMenuItem SetChecked(bool @checked) { IsChecked = @checked; _menu.OnChanged(); return this; }
            public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; _menu.OnChanged(); return this; }
            public override string ToString() => TitleFormatted?.ToString();
        }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    [Flags]
    public enum ImeAction
    {
        Unspecified = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
        Previous = 7,
        ImeFlagNoExtractUi = 268435456,
    }

    /// <summary>The soft keyboard: there is none on screen, so there is nothing to hide.</summary>
    [Register("android/view/inputmethod/InputMethodManager", DoNotGenerateAcw = true)]
    public sealed class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Both the window token and the flags are ignored and the result is always false. On
        /// Android the call can return true when a keyboard is hidden.
        /// </summary>
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => false;
    }
}

namespace Android.Views.Autofill
{
    /// <summary>Autofill: no autofill service runs here, so a commit saves nothing.</summary>
    [Register("android/view/autofill/AutofillManager", DoNotGenerateAcw = true)]
    public sealed class AutofillManager : Java.Lang.Object
    {
        public void Commit()
        {
        }
    }
}
