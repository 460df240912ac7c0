// Stand-in for the AndroidX bindings (Xamarin.AndroidX.*; Android is not available here): app-compat activity,
// dialogs and fragments, the toolbar, notification builder, context helpers, file provider, splash screen, local
// broadcasts and swipe-to-refresh. Plain objects on top of the Mono.Android stand-in. Only the members the code uses.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.Fragment.App
{
    /// <summary>
    /// Mimics the AndroidX fragment, app-compat, toolbar, notification, file-provider,
    /// splash-screen and swipe-refresh classes with plain views, but without transactions, back
    /// stack or saved state. FragmentManager only keeps a list, which DialogFragment joins in Show
    /// and leaves in OnDismiss. Lifecycle callbacks get a null Bundle.
    /// </summary>
    [Register("androidx/fragment/app/FragmentActivity", DoNotGenerateAcw = true)]
    public class FragmentActivity : Activity
    {
        FragmentManager _fragments;

        public FragmentActivity() { }
        protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public FragmentManager SupportFragmentManager => _fragments ??= new FragmentManager(this);
    }

    [Register("androidx/fragment/app/FragmentManager", DoNotGenerateAcw = true)]
    public class FragmentManager : Java.Lang.Object
    {
        readonly List<Fragment> _fragments = new List<Fragment>();

        internal FragmentManager(FragmentActivity host)
        {
            Host = host;
        }

        internal FragmentActivity Host { get; }

        internal void Add(Fragment fragment, string tag)
        {
            fragment.Tag = tag;
            fragment.Activity = Host;
            fragment.FragmentManager = this;
            _fragments.Add(fragment);
        }

        internal void Remove(Fragment fragment) => _fragments.Remove(fragment);
    }

    [Register("androidx/fragment/app/Fragment", DoNotGenerateAcw = true)]
    public class Fragment : Java.Lang.Object
    {
        public Fragment() { }
        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public string Tag { get; internal set; }
        public FragmentActivity Activity { get; internal set; }
        public Context Context => Activity;
        public FragmentManager FragmentManager { get; internal set; }

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnStop() { }
        public virtual void OnDestroy() { }
    }

    /// <summary>A fragment that shows a Dialog (made by OnCreateDialog) and goes when it is dismissed.</summary>
    [Register("androidx/fragment/app/DialogFragment", DoNotGenerateAcw = true)]
    public class DialogFragment : Fragment
    {
        bool _dismissed;

        public DialogFragment() { }
        protected DialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Dialog Dialog { get; private set; }
        public bool Cancelable { get; set; } = true;

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        /// <summary>
        /// Unlike AndroidX, where show commits a fragment transaction and the dialog appears later,
        /// here OnCreate, OnCreateDialog, Dialog.Show and OnStart all run before Show returns.
        /// </summary>
        public virtual void Show(FragmentManager manager, string tag)
        {
            _dismissed = false;
            manager.Add(this, tag);
            OnCreate(null);
            Dialog = OnCreateDialog(null);
            Dialog.SetCancelable(Cancelable);
            Dialog.DismissEvent += (s, e) => { if (!_dismissed) OnDismiss(Dialog); };
            Dialog.Show();
            OnStart();
        }

        public virtual void Dismiss()
        {
            if (Dialog != null && Dialog.IsShowing)
                Dialog.Dismiss();
            else if (!_dismissed)
                OnDismiss(Dialog);
        }

        public virtual void OnDismiss(IDialogInterface dialog)
        {
            if (_dismissed)
                return;
            _dismissed = true;
            OnStop();
            FragmentManager?.Remove(this);
            OnDestroy();
            FragmentManager = null;
        }
    }
}

namespace AndroidX.AppCompat.App
{
    using AndroidX.Fragment.App;

    [Register("androidx/appcompat/app/AppCompatActivity", DoNotGenerateAcw = true)]
    public class AppCompatActivity : FragmentActivity
    {
        public AppCompatActivity() { }
        protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("androidx/appcompat/app/AppCompatDialog", DoNotGenerateAcw = true)]
    public class AppCompatDialog : Dialog
    {
        public AppCompatDialog(Context context) : base(context) { }
        public AppCompatDialog(Context context, int theme) : base(context, theme) { }
    }

    [Register("androidx/appcompat/app/AppCompatDialogFragment", DoNotGenerateAcw = true)]
    public class AppCompatDialogFragment : DialogFragment
    {
        public AppCompatDialogFragment() { }
        protected AppCompatDialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override Dialog OnCreateDialog(Bundle savedInstanceState) => new AppCompatDialog(Activity);
    }

    [Register("androidx/appcompat/app/AlertDialog", DoNotGenerateAcw = true)]
    public class AlertDialog : Android.App.AlertDialog
    {
        protected AlertDialog(Context context, int themeResId, AlertContent content) : base(context, themeResId, content) { }

        public new class Builder : AlertDialogBuilder<Builder>
        {
            public Builder(Context context) : this(context, 0) { }

            public Builder(Context context, int themeResId) : base(context, themeResId) { }

            public AlertDialog Create() => new AlertDialog(Context, ThemeResId, Content);
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    /// <summary>
    /// The app bar: a navigation button (shown when there is a navigation icon), the title, and a button per menu item.
    /// </summary>
    [Register("androidx/appcompat/widget/Toolbar", DoNotGenerateAcw = true)]
    public class Toolbar : LinearLayout
    {
        readonly Button _navigation;
        readonly TextView _title;
        readonly LinearLayout _items;
        readonly Menu _menu = new Menu();
        View.IOnClickListener _navigationListener;
        Drawable _navigationIcon;

        public Toolbar(Context context) : base(context)
        {
            Orientation = Android.Widget.Orientation.Horizontal;
            Gravity = GravityFlags.CenterVertical;
            _navigation = new Button(context) { Text = "\u2190", ContentDescription = "Navigate up", Visibility = ViewStates.Gone };
            _navigation.Click += (s, e) => _navigationListener?.OnClick(_navigation);
            _title = new TextView(context);
            _items = new LinearLayout(context) { Orientation = Android.Widget.Orientation.Horizontal };
            AddView(_navigation);
            AddView(_title, new LinearLayout.LayoutParams(0, LayoutParams.WrapContent, 1f));
            AddView(_items);
            _menu.Changed += (s, e) => RebuildItems();
        }

        /// <summary>
        /// The attribute set is ignored here, unlike the AndroidX Toolbar, which reads its XML
        /// attributes.
        /// </summary>
        public Toolbar(Context context, IAttributeSet attrs) : this(context) { }
        protected Toolbar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public string Title
        {
            get => _title?.Text;
            set
            {
                // As on Android, an empty title takes no room in the bar.
                _title.Text = value;
                _title.Visibility = string.IsNullOrEmpty(value) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        public void SetTitleTextColor(Color color) => _title.SetTextColor(color);

        /// <summary>
        /// The drawable is only stored and decides whether the text-arrow button is shown; unlike
        /// in the AndroidX Toolbar, it is never drawn.
        /// </summary>
        public Drawable NavigationIcon
        {
            get => _navigationIcon;
            set
            {
                _navigationIcon = value;
                _navigation.Visibility = value == null ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        public void SetNavigationOnClickListener(View.IOnClickListener listener) => _navigationListener = listener;

        public IMenu Menu => _menu;

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        /// <summary>
        /// Every visible item gets its own text button, and the event always reports Handled as
        /// true. The AndroidX Toolbar instead places items by their show-as-action setting and
        /// moves the rest into an overflow menu.
        /// </summary>
        void RebuildItems()
        {
            _items.RemoveAllViews();
            for (var i = 0; i < _menu.Size(); i++)
            {
                var item = _menu.GetItem(i);
                if (!item.IsVisible)
                    continue;
                var button = new Button(Context) { Text = item.TitleFormatted?.ToString(), Enabled = item.IsEnabled };
                button.Click += (s, e) => MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(true, item));
                _items.AddView(button);
            }
        }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item)
            {
                Handled = handled;
                Item = item;
            }

            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }
    }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            readonly Notification _notification = new Notification();

            public Builder(Context context, string channelId)
            {
                _notification.ChannelId = channelId;
            }

            public Builder SetSmallIcon(int icon) { _notification.Icon = icon; return this; }
            public Builder SetLargeIcon(Bitmap icon) { _notification.LargeIcon = icon; return this; }
            public Builder SetContentTitle(string title) { _notification.Extras.PutString(Notification.ExtraTitle, title); return this; }
            public Builder SetContentText(string text) { _notification.Extras.PutString(Notification.ExtraText, text); return this; }

            public Builder SetAutoCancel(bool autoCancel)
            {
                _notification.Flags = autoCancel ? _notification.Flags | NotificationFlags.AutoCancel : _notification.Flags & ~NotificationFlags.AutoCancel;
                return this;
            }

            /// <summary>
            /// Here When is stamped at Build time rather than when the builder is created. Every
            /// Build returns the same Notification object, so later setter calls still change it,
            /// whereas AndroidX builds a new one each time.
            /// </summary>
            public Notification Build()
            {
                _notification.When = Java.Lang.JavaSystem.CurrentTimeMillis();
                return _notification;
            }
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id, context.Theme);
    }

    /// <summary>Shares files by content URI: content://authority/root/absolute/path (the "root-path" form).</summary>
    [Register("androidx/core/content/FileProvider", DoNotGenerateAcw = true)]
    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var path = file.AbsolutePath.Replace('\\', '/');
            var escaped = string.Join("/", Array.ConvertAll(path.Split('/'), Uri.EscapeDataString));
            return Android.Net.Uri.Parse("content://" + authority + "/root" + (escaped.StartsWith("/") ? escaped : "/" + escaped));
        }
    }
}

namespace AndroidX.Core.SplashScreen
{
    [Register("androidx/core/splashscreen/SplashScreen", DoNotGenerateAcw = true)]
    public sealed class SplashScreen : Java.Lang.Object
    {
        SplashScreen(Activity activity)
        {
            Activity = activity;
        }

        public Activity Activity { get; }

        /// <summary>Shows the splash theme until the first frame; here there is no frame to wait for.</summary>
        public static SplashScreen InstallSplashScreen(Activity activity) => new SplashScreen(activity);
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    /// <summary>Holds one child; a pull down (from the child's top) starts a refresh.</summary>
    [Register("androidx/swiperefreshlayout/widget/SwipeRefreshLayout", DoNotGenerateAcw = true)]
    public class SwipeRefreshLayout : ViewGroup
    {
        float _downY;
        bool _pulling;
        IOnRefreshListener _listener;

        public SwipeRefreshLayout(Context context) : base(context) { }
        protected SwipeRefreshLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool Refreshing { get; set; }

        public event EventHandler Refresh;

        float Slop => ViewConfiguration.TouchSlopDp * (Resources?.DisplayMetrics.Density ?? 1f);
        float Trigger => 64 * (Resources?.DisplayMetrics.Density ?? 1f);

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var w = MeasureSpec.GetSize(widthMeasureSpec);
            var h = MeasureSpec.GetSize(heightMeasureSpec);
            for (var i = 0; i < ChildCount; i++)
                GetChildAt(i).Measure(MeasureSpec.MakeMeasureSpec(Math.Max(0, w - PaddingLeft - PaddingRight), MeasureSpecMode.Exactly),
                    MeasureSpec.MakeMeasureSpec(Math.Max(0, h - PaddingTop - PaddingBottom), MeasureSpecMode.Exactly));
            SetMeasuredDimension(w, h);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            for (var i = 0; i < ChildCount; i++)
                GetChildAt(i).Layout(PaddingLeft, PaddingTop, r - l - PaddingRight, b - t - PaddingBottom);
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            if (!Enabled || Refreshing)
                return false;
            switch (ev.ActionMasked)
            {
                case MotionEventActions.Down:
                    _downY = ev.GetY();
                    _pulling = false;
                    break;
                case MotionEventActions.Move:
                    var child = GetChildAt(0);
                    // AndroidX asks the child whether it can scroll up; here only a child whose
                    // ScrollY is zero counts as being at its top.
                    if (ev.GetY() - _downY > Slop && (child == null || child.ScrollY == 0))
                        _pulling = true;
                    break;
            }
            return _pulling;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.ActionMasked == MotionEventActions.Up && _pulling)
            {
                _pulling = false;
                if (e.GetY() - _downY >= Trigger)
                {
                    Refreshing = true;
                    _listener?.OnRefresh();
                    Refresh?.Invoke(this, EventArgs.Empty);
                }
            }
            return true;
        }

        [Register("androidx/swiperefreshlayout/widget/SwipeRefreshLayout$OnRefreshListener", "", "")]
        public interface IOnRefreshListener : IJavaObject
        {
            void OnRefresh();
        }
    }
}
