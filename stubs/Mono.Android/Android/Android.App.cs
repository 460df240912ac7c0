// Stand-in for Mono.Android's Android.App (Android is not available here): the application and activities with their
// lifecycle, driven by the host through Instrumentation; dialogs that keep their content and buttons for the host to
// show and press; notifications that are kept as posted. Only the members the code uses.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool AllowBackup { get; set; }
        public bool LargeHeap { get; set; }
        public string Label { get; set; }
        public bool Debuggable { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
        public string Name { get; set; }
        public bool UsesCleartextTraffic { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [Register("android/app/Application", DoNotGenerateAcw = true)]
    public class Application : ContextWrapper
    {
        static Application _current;
        static Context _device;
        readonly List<IActivityLifecycleCallbacks> _callbacks = new List<IActivityLifecycleCallbacks>();

        public Application() : base(null) { }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The application context (before an application is made: the device's own context).</summary>
        public static Context Context => (Context)_current ?? (_device ??= new ContextWrapper(null));

        internal void Attach()
        {
            _current = this;
            Android.Content.Device.ReadManifest(GetType().Assembly);
        }

        public override Context ApplicationContext => this;

        public virtual void OnCreate()
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (_callbacks)
                _callbacks.Add(callback);
        }

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (_callbacks)
                _callbacks.Remove(callback);
        }

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            IActivityLifecycleCallbacks[] callbacks;
            lock (_callbacks)
                callbacks = _callbacks.ToArray();
            foreach (var c in callbacks)
                call(c);
        }

        [Register("android/app/Application$ActivityLifecycleCallbacks", "", "")]
        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityStarted(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityStopped(Activity activity);
            void OnActivityDestroyed(Activity activity);
        }
    }

    /// <summary>
    /// Not an Android type: follows an application's activities for the stand-ins that need the one on top
    /// (Acr.UserDialogs, Xamarin.Essentials' Platform), the activity created or resumed last and not destroyed since.
    /// </summary>
    public sealed class StandInActivityTracker : Java.Lang.Object, Application.IActivityLifecycleCallbacks
    {
        WeakReference<Activity> _top;

        public Activity TopActivity => _top != null && _top.TryGetTarget(out var activity) ? activity : null;

        void Set(Activity activity) => _top = new WeakReference<Activity>(activity);

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => Set(activity);

        public void OnActivityStarted(Activity activity)
        {
        }

        public void OnActivityResumed(Activity activity) => Set(activity);

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityStopped(Activity activity)
        {
        }

        public void OnActivityDestroyed(Activity activity)
        {
            if (TopActivity == activity)
                _top = null;
        }
    }

    [Register("android/app/Activity", DoNotGenerateAcw = true)]
    public class Activity : ContextThemeWrapper
    {
        Window _window;
        string _title;

        public Activity() { }

        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal void Attach(Application application, Intent intent)
        {
            Application = application;
            Intent = intent;
            AttachBaseContext(application);
            var label = (ActivityAttribute)Attribute.GetCustomAttribute(GetType(), typeof(ActivityAttribute));
            _title = ResourceTable.ResolveText(GetType().Assembly, label?.Label);
        }

        public Application Application { get; private set; }
        public Intent Intent { get; set; }
        public Window Window => _window ??= new Window(this);
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public IWindowManager WindowManager => (IWindowManager)GetSystemService(WindowService);
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }

        public string Title
        {
            get => _title;
            // Only stores the text, unlike Android, where setting an activity's title also updates
            // its window or action bar.
            set => _title = value;
        }

        #region Lifecycle

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
            Application?.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        }

        protected virtual void OnStart()
        {
            Application?.Dispatch(c => c.OnActivityStarted(this));
        }

        protected virtual void OnResume()
        {
            Application?.Dispatch(c => c.OnActivityResumed(this));
        }

        protected virtual void OnPause()
        {
            Application?.Dispatch(c => c.OnActivityPaused(this));
        }

        protected virtual void OnStop()
        {
            Application?.Dispatch(c => c.OnActivityStopped(this));
        }

        protected virtual void OnDestroy()
        {
            Application?.Dispatch(c => c.OnActivityDestroyed(this));
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
            Window.DispatchConfigurationChanged(newConfig);
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        internal void PerformCreate(Bundle b) => OnCreate(b);
        internal void PerformStart() => OnStart();
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() { IsDestroyed = true; OnDestroy(); }

        #endregion

        public virtual void SetContentView(View view)
        {
            Window.ContentFrame.RemoveAllViews();
            Window.ContentFrame.AddView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public T FindViewById<T>(int id) where T : View => Window.FindViewById<T>(id);

        public virtual void Finish()
        {
            // Only marks the activity as finishing, unlike Android, where finishing goes on to
            // pause, stop and destroy the activity; in this stub those steps come only when the
            // host calls them through Instrumentation.
            IsFinishing = true;
        }

        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
                action();
            else
                new Handler(Looper.MainLooper).Post(action);
        }

        public override void StartActivity(Intent intent) => Intent.Started(this, intent);

        public virtual bool DispatchTouchEvent(MotionEvent ev)
        {
            if (Window.SuperDispatchTouchEvent(ev))
                return true;
            return OnTouchEvent(ev);
        }

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        internal void AttachWindow() => Window.Attach();
        internal void DetachWindow() => Window.Detach();
    }

    /// <summary>How the host makes the application and its activities and moves them through their lifecycle.</summary>
    [Register("android/app/Instrumentation", DoNotGenerateAcw = true)]
    public class Instrumentation : Java.Lang.Object
    {
        /// <summary>Makes the [Application] class (through its (IntPtr, JniHandleOwnership) constructor, or a parameterless one).</summary>
        public Application NewApplication(Type applicationType, Context context)
        {
            var ctor = applicationType.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null);
            Application app;
            if (ctor != null)
            {
                var handle = JavaWorld.NewObject(JavaWorld.JniNameOf(applicationType), null);
                app = (Application)ctor.Invoke(new object[] { handle, JniHandleOwnership.DoNotTransfer });
            }
            else
            {
                app = (Application)Activator.CreateInstance(applicationType);
            }
            app.Attach();
            return app;
        }

        public void CallApplicationOnCreate(Application app) => app.OnCreate();

        /// <summary>Makes an activity of the type, started by the intent.</summary>
        public Activity NewActivity(Type activityType, Application application, Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(activityType);
            activity.Attach(application, intent);
            return activity;
        }

        public void CallActivityOnCreate(Activity activity, Bundle icicle) => activity.PerformCreate(icicle);
        public void CallActivityOnStart(Activity activity) => activity.PerformStart();

        /// <summary>Resumes the activity; the first time, its window is shown (attached and laid out).</summary>
        public void CallActivityOnResume(Activity activity)
        {
            activity.PerformResume();
            activity.AttachWindow();
        }

        public void CallActivityOnPause(Activity activity) => activity.PerformPause();
        public void CallActivityOnStop(Activity activity) => activity.PerformStop();

        public void CallActivityOnDestroy(Activity activity)
        {
            activity.PerformDestroy();
            activity.DetachWindow();
        }
    }

    /// <summary>A dialog window. Nothing is drawn: the host lists Dialog.Showing and presses their buttons.</summary>
    [Register("android/app/Dialog", DoNotGenerateAcw = true)]
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        static readonly List<Dialog> _showing = new List<Dialog>();

        public Dialog(Context context) : this(context, 0) { }

        public Dialog(Context context, int themeResId)
        {
            Context = context;
            ThemeResId = themeResId;
            Window = new Window(context);
        }

        protected Dialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The dialogs on screen, the top one last.</summary>
        public static IReadOnlyList<Dialog> Showing
        {
            get { lock (_showing) return _showing.ToArray(); }
        }

        /// <summary>Raised when a dialog is shown or dismissed, for the host.</summary>
        public static event EventHandler ShowingChanged;

        public Context Context { get; }
        public int ThemeResId { get; }
        public Window Window { get; }
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; private set; } = true;
        public string Title { get; private set; }

        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;
        public event EventHandler<DialogKeyEventArgs> KeyPress;

        public void SetCancelable(bool flag) => Cancelable = flag;
        public virtual void SetTitle(string title) => Title = title;

        public void Show()
        {
            if (IsShowing)
                return;
            // OnCreate runs on every Show while the dialog is hidden, so a dialog that is
            // dismissed and shown again is created again; Android calls a dialog's onCreate only
            // on its first show.
            OnCreate(null);
            IsShowing = true;
            Window.Attach();
            lock (_showing)
                _showing.Add(this);
            ShowingChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public void Dismiss()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            Window.Detach();
            lock (_showing)
                _showing.Remove(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
            ShowingChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        /// <summary>A key press (the host's "back"): listeners first, then back cancels a cancelable dialog.</summary>
        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            var args = new DialogKeyEventArgs(e.KeyCode, e);
            if (KeyPress != null)
            {
                args.Handled = false;
                KeyPress(this, args);
                if (args.Handled)
                    return true;
            }
            if (e.KeyCode == Keycode.Back && e.Action == KeyEventActions.Up)
            {
                OnBackPressed();
                return true;
            }
            return false;
        }

        public virtual void OnBackPressed()
        {
            if (Cancelable)
                Cancel();
        }
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3,
    }

    /// <summary>The content of an alert: title, message, items and up to three buttons.</summary>
    public sealed class AlertContent
    {
        public string Title;
        public string Message;
        public bool Cancelable = true;
        public string[] Items;
        public EventHandler<DialogClickEventArgs> ItemsHandler;
        public readonly Dictionary<DialogButtonType, (string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons = new Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)>();
    }

    /// <summary>What the framework's and AppCompat's AlertDialog builders share: they fill an alert's content.</summary>
    public abstract class AlertDialogBuilder<TBuilder> : Java.Lang.Object where TBuilder : AlertDialogBuilder<TBuilder>
    {
        internal AlertDialogBuilder(Context context, int themeResId)
        {
            Context = context;
            ThemeResId = themeResId;
        }

        public Context Context { get; }
        internal int ThemeResId { get; }
        internal AlertContent Content { get; } = new AlertContent();

        public TBuilder SetTitle(string title) { Content.Title = title; return (TBuilder)this; }
        public TBuilder SetMessage(string message) { Content.Message = message; return (TBuilder)this; }
        public TBuilder SetCancelable(bool cancelable) { Content.Cancelable = cancelable; return (TBuilder)this; }
        public TBuilder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { Content.Buttons[DialogButtonType.Positive] = (text, handler); return (TBuilder)this; }
        public TBuilder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { Content.Buttons[DialogButtonType.Negative] = (text, handler); return (TBuilder)this; }
        public TBuilder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { Content.Buttons[DialogButtonType.Neutral] = (text, handler); return (TBuilder)this; }
        public TBuilder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { Content.Items = items; Content.ItemsHandler = handler; return (TBuilder)this; }
    }

    [Register("android/app/AlertDialog", DoNotGenerateAcw = true)]
    public class AlertDialog : Dialog
    {
        readonly Dictionary<DialogButtonType, Button> _buttons = new Dictionary<DialogButtonType, Button>();

        protected internal AlertDialog(Context context, int themeResId, AlertContent content) : base(context, themeResId)
        {
            Content = content;
            SetTitle(content.Title);
            SetCancelable(content.Cancelable);
            foreach (var pair in content.Buttons)
            {
                var which = pair.Key;
                var button = new Button(context) { Text = pair.Value.Text, Id = (int)which };
                button.Click += (s, e) =>
                {
                    pair.Value.Handler?.Invoke(this, new DialogClickEventArgs((int)which));
                    Dismiss();
                };
                _buttons[which] = button;
            }
        }

        public AlertContent Content { get; }
        public string Message => Content.Message;

        public Button GetButton(int whichButton) => _buttons.TryGetValue((DialogButtonType)whichButton, out var b) ? b : null;

        /// <summary>Chooses item <paramref name="which"/> of a list dialog.</summary>
        public void ClickItem(int which)
        {
            Content.ItemsHandler?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
        }

        public class Builder : AlertDialogBuilder<Builder>
        {
            public Builder(Context context) : this(context, 0) { }

            public Builder(Context context, int themeResId) : base(context, themeResId) { }

            public AlertDialog Create() => new AlertDialog(Context, ThemeResId, Content);
        }
    }

    public enum NotificationImportance
    {
        Unspecified = -1000,
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5,
    }

    [Flags]
    public enum NotificationFlags
    {
        AutoCancel = 16,
    }

    [Register("android/app/Notification", DoNotGenerateAcw = true)]
    public class Notification : Java.Lang.Object
    {
        public const string ExtraTitle = "android.title";
        public const string ExtraText = "android.text";

        public string ChannelId { get; set; }
        public Bundle Extras { get; } = new Bundle();
        public int Icon { get; set; }
        public Bitmap LargeIcon { get; set; }
        public NotificationFlags Flags { get; set; }
        public long When { get; set; }

        public override string ToString() => "Notification(channel=" + ChannelId + " title=" + Extras.GetString(ExtraTitle) + " text=" + Extras.GetString(ExtraText) + ")";
    }

    [Register("android/app/NotificationChannel", DoNotGenerateAcw = true)]
    public sealed class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, Java.Lang.ICharSequence name, NotificationImportance importance)
        {
            Id = id;
            Name = name?.ToString();
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; set; }
        public NotificationImportance Importance { get; set; }
        public string Description { get; set; }
        public int LightColor { get; set; }
        public bool ShouldShowLights { get; private set; }
        public bool ShouldVibrate { get; private set; }
        public bool CanShowBadge { get; private set; } = true;

        public void EnableLights(bool lights) => ShouldShowLights = lights;
        public void EnableVibration(bool vibration) => ShouldVibrate = vibration;
        public void SetShowBadge(bool showBadge) => CanShowBadge = showBadge;
    }

    /// <summary>The notifications posted and not cancelled are kept, for the host to show.</summary>
    [Register("android/app/NotificationManager", DoNotGenerateAcw = true)]
    public sealed class NotificationManager : Java.Lang.Object
    {
        readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();
        readonly SortedDictionary<int, Notification> _active = new SortedDictionary<int, Notification>();

        internal NotificationManager() { }

        public static NotificationManager FromContext(Context context) => (NotificationManager)context.GetSystemService(Context.NotificationService);

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (_channels)
                _channels[channel.Id] = channel;
        }

        public void Notify(int id, Notification notification)
        {
            // A notification is kept whatever its channel, even one that was never created, while
            // Android 8 and later does not post a notification whose channel is unknown.
            lock (_active)
                _active[id] = notification;
        }

        public void Cancel(int id)
        {
            lock (_active)
                _active.Remove(id);
        }

        public Android.Service.Notification.StatusBarNotification[] GetActiveNotifications()
        {
            lock (_active)
            {
                var list = new List<Android.Service.Notification.StatusBarNotification>();
                foreach (var pair in _active)
                    list.Add(new Android.Service.Notification.StatusBarNotification(pair.Key, pair.Value));
                return list.ToArray();
            }
        }
    }
}

namespace Android.Service.Notification
{
    public sealed class StatusBarNotification : Java.Lang.Object
    {
        internal StatusBarNotification(int id, Android.App.Notification notification)
        {
            Id = id;
            Notification = notification;
        }

        public int Id { get; }
        public Android.App.Notification Notification { get; }
    }
}
