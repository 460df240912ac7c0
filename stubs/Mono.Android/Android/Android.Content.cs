// Stand-in for Mono.Android's Android.Content (+ .Res, .PM) (Android is not available here): contexts, intents,
// resources and configuration of the stand-in device. Only the members the code uses.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Content
{
    [Register("android/content/Context", DoNotGenerateAcw = true)]
    public abstract class Context : Java.Lang.Object
    {
        public const string AudioService = "audio";
        public const string WindowService = "window";
        public const string InputMethodService = "input_method";
        public const string NotificationService = "notification";
        public const string AutofillManagerService = "autofill";

        protected Context() { }
        protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract Resources Resources { get; }
        public virtual AssetManager Assets => Resources.Assets;
        public abstract Resources.Theme Theme { get; }
        public abstract Context ApplicationContext { get; }
        public abstract string PackageName { get; }
        public abstract PackageManager PackageManager { get; }
        public abstract Java.IO.File CacheDir { get; }
        public abstract Java.IO.File FilesDir { get; }
        public abstract Java.Lang.Object GetSystemService(string name);
        public abstract void StartActivity(Intent intent);

        public string GetString(int resId) => Resources.GetString(resId);
    }

    [Register("android/content/ContextWrapper", DoNotGenerateAcw = true)]
    public class ContextWrapper : Context
    {
        Context _base;

        public ContextWrapper(Context @base)
        {
            _base = @base;
        }

        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Android throws if a base context is already set; here a second call replaces it.
        /// </summary>
        protected virtual void AttachBaseContext(Context @base)
        {
            _base = @base;
        }

        public override Resources Resources => _base?.Resources ?? Device.Resources;
        public override Resources.Theme Theme => _base?.Theme ?? Device.Theme;
        public override Context ApplicationContext => _base?.ApplicationContext ?? Application.Context;
        public override string PackageName => _base?.PackageName ?? Device.PackageName;
        public override PackageManager PackageManager => _base?.PackageManager ?? Device.PackageManager;
        public override Java.IO.File CacheDir => _base?.CacheDir ?? Device.CacheDir;
        public override Java.IO.File FilesDir => _base?.FilesDir ?? Device.FilesDir;
        public override Java.Lang.Object GetSystemService(string name) => _base != null ? _base.GetSystemService(name) : Device.GetSystemService(this, name);
        public override void StartActivity(Intent intent)
        {
            if (_base != null)
                _base.StartActivity(intent);
            else
                Device.StartActivity(this, intent);
        }
    }

    /// <summary>What the stand-in device offers every context: resources, folders, system services, started activities.</summary>
    internal static class Device
    {
        static Resources _resources;
        static readonly Dictionary<string, Java.Lang.Object> _services = new Dictionary<string, Java.Lang.Object>();

        public static Resources Resources => _resources ??= new Resources(new AssetManager(), DisplayMetrics.FromScreen(), Configuration.FromScreen());
        public static Resources.Theme Theme => Resources.NewTheme();
        static string _manifestPackage;

        /// <summary>The package the app's manifest names (once its application is made), else the entry program's name.</summary>
        public static string PackageName => _manifestPackage ?? System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name?.ToLowerInvariant() ?? "app";

        /// <summary>The manifest's versionName and application label (its @string resolved).</summary>
        internal static string VersionName, Label;

        /// <summary>Reads the package name, version and label from the AndroidManifest.xml embedded in the assembly of the [Application] class.</summary>
        internal static void ReadManifest(System.Reflection.Assembly assembly)
        {
            using var stream = assembly.GetManifestResourceStream("AndroidManifest.xml");
            if (stream == null)
                return;
            var root = System.Xml.Linq.XDocument.Load(stream).Root;
            System.Xml.Linq.XNamespace android = "http://schemas.android.com/apk/res/android";
            _manifestPackage = root.Attribute("package")?.Value;
            VersionName = root.Attribute(android + "versionName")?.Value;
            Label = ResourceTable.ResolveText(assembly, root.Element("application")?.Attribute(android + "label")?.Value);
        }
        public static PackageManager PackageManager { get; } = new PackageManager();

        public static Java.IO.File CacheDir => Folder("cache");
        public static Java.IO.File FilesDir => Folder("files");

        static Java.IO.File Folder(string name)
        {
            // The folders are made under the user's local application data folder, one per package
            // name, not in an app-private data directory.
            var path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), PackageName, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public static Java.Lang.Object GetSystemService(Context context, string name)
        {
            lock (_services)
            {
                if (!_services.TryGetValue(name, out var service))
                {
                    service = name switch
                    {
                        Context.AudioService => new Android.Media.AudioManager(),
                        Context.WindowService => new Android.Views.WindowManager(),
                        Context.NotificationService => new NotificationManager(),
                        Context.InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
                        Context.AutofillManagerService => new Android.Views.Autofill.AutofillManager(),
                        _ => null,
                    };
                    if (service != null)
                        _services[name] = service;
                }
                return service;
            }
        }

        public static void StartActivity(Context context, Intent intent) => Intent.Started(context, intent);
    }

    [Register("android/content/Intent", DoNotGenerateAcw = true)]
    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        static readonly List<Intent> _startedActivities = new List<Intent>();

        /// <summary>The intents that started an activity (most recent last), for the host to show.</summary>
        public static IReadOnlyList<Intent> StartedActivities
        {
            get { lock (_startedActivities) return _startedActivities.ToArray(); }
        }

        /// <summary>Raised when an intent starts an activity; the host shows it.</summary>
        public static event EventHandler<Intent> ActivityStarted;

        /// <summary>
        /// Nothing is launched: the intent is only recorded and announced. No
        /// ActivityNotFoundException is thrown for an intent nothing handles, as Android would.
        /// </summary>
        internal static void Started(Context from, Intent intent)
        {
            lock (_startedActivities)
                _startedActivities.Add(intent);
            ActivityStarted?.Invoke(from, intent);
        }

        public Intent() { }

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; set; }
        public string Type { get; private set; }
        public Android.Net.Uri Data { get; private set; }
        public Bundle Extras { get; } = new Bundle();

        /// <summary>
        /// Android's SetType clears any data and SetData clears any type; here each keeps the
        /// other.
        /// </summary>
        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent PutExtra(string name, string value) { Extras.PutString(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { Extras.PutStringArray(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { Extras.PutParcelable(name, value); return this; }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }

        public override string ToString()
        {
            var text = "Intent { act=" + Action + (Type != null ? " typ=" + Type : "") + (Data != null ? " dat=" + Data : "");
            foreach (var key in Extras.KeySet())
            {
                var value = Extras.Get(key);
                text += " " + key + "=" + (value is string[] a ? "[" + string.Join(", ", a) + "]" : value?.ToString());
            }
            return text + " }";
        }
    }

    public interface IDialogInterface : IJavaObject
    {
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public class DialogKeyEventArgs : EventArgs
    {
        public DialogKeyEventArgs(Android.Views.Keycode keyCode, Android.Views.KeyEvent e)
        {
            KeyCode = keyCode;
            Event = e;
        }

        public Android.Views.Keycode KeyCode { get; }
        public Android.Views.KeyEvent Event { get; }
        public bool Handled { get; set; }
    }
}

namespace Android.Content.Res
{
    [Register("android/content/res/Resources", DoNotGenerateAcw = true)]
    public class Resources : Java.Lang.Object
    {
        static readonly Dictionary<int, int> _dimensions = new Dictionary<int, int>();
        static readonly Dictionary<string, int> _identifiers = new Dictionary<string, int>();

        static Resources()
        {
            // The framework dimensions apps look up by name.
            AddIdentifier("status_bar_height", "dimen", "android", 17105438);
            AddDimension(17105438, Android.Views.Display.StatusBarDp);
            AddIdentifier("navigation_bar_height", "dimen", "android", 17105434);
            AddDimension(17105434, Android.Views.Display.NavigationBarDp);
        }

        public Resources(AssetManager assets, DisplayMetrics metrics, Configuration config)
        {
            Assets = assets;
            DisplayMetrics = metrics;
            Configuration = config;
        }

        public AssetManager Assets { get; }
        public DisplayMetrics DisplayMetrics { get; }
        public Configuration Configuration { get; }

        /// <summary>Gives a named resource ("type/name" of a package) its id, for GetIdentifier.</summary>
        public static void AddIdentifier(string name, string defType, string defPackage, int id)
        {
            lock (_identifiers)
                _identifiers[defPackage + ":" + defType + "/" + name] = id;
        }

        static readonly Dictionary<int, string> _files = new Dictionary<int, string>();

        /// <summary>Gives a drawable or mipmap resource its image file.</summary>
        public static void AddFile(int id, string path)
        {
            lock (_files)
                _files[id] = path;
        }

        internal static string FileOf(int id)
        {
            lock (_files)
                return _files.TryGetValue(id, out var path) ? path : null;
        }

        /// <summary>Gives a dimension resource its size in dp.</summary>
        public static void AddDimension(int id, int dp)
        {
            lock (_dimensions)
                _dimensions[id] = dp;
        }

        /// <summary>The text of a string resource: the app's values/strings.xml entry the id's Resource.String field names.</summary>
        public string GetString(int id) => ResourceTable.GetString(id);

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            lock (_identifiers)
                return _identifiers.TryGetValue(defPackage + ":" + defType + "/" + name, out var id) ? id : 0;
        }

        public int GetDimensionPixelSize(int id)
        {
            lock (_dimensions)
            {
                if (_dimensions.TryGetValue(id, out var dp))
                    return (int)Math.Round(dp * DisplayMetrics.Density);
            }
            throw new NotFoundException("Dimension resource ID #0x" + id.ToString("x"));
        }

        /// <summary>
        /// The theme is ignored, and only the transparent, white and black framework colours are
        /// known. Any other id, an app colour included, throws NotFoundException, where Android
        /// resolves it.
        /// </summary>
        public int GetColor(int id, Theme theme) => ColorOf(id);

        internal static int ColorOf(int id)
        {
            if (id == Android.Resource.Color.Transparent)
                return 0;
            if (id == Android.Resource.Color.White)
                return unchecked((int)0xFFFFFFFF);
            if (id == Android.Resource.Color.Black)
                return unchecked((int)0xFF000000);
            throw new NotFoundException("Color resource ID #0x" + id.ToString("x"));
        }

        public Theme NewTheme() => new Theme(this);

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }

        [Register("android/content/res/Resources$Theme", DoNotGenerateAcw = true)]
        public sealed class Theme : Java.Lang.Object
        {
            readonly Resources _resources;

            internal Theme(Resources resources)
            {
                _resources = resources;
            }

            /// <summary>Resolves a theme attribute: the framework attributes resolve to themselves as drawable ids.</summary>
            public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs)
            {
                // Android looks the attribute up in the theme and returns false when it is not
                // set; here every attribute succeeds and its own id is returned as the resource
                // id.
                outValue.ResourceId = resid;
                return true;
            }
        }
    }

    [Register("android/content/res/AssetManager", DoNotGenerateAcw = true)]
    public sealed class AssetManager : Java.Lang.Object
    {
        /// <summary>The folder the app's Assets are read from: env STANDIN_ASSETS, else "Assets" next to the program.</summary>
        public static string Root
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("STANDIN_ASSETS");
                return string.IsNullOrEmpty(env) ? System.IO.Path.Combine(AppContext.BaseDirectory, "Assets") : env;
            }
        }

        /// <summary>
        /// Files come from the Root folder on disk, not from the APK, and a missing one throws
        /// System.IO.FileNotFoundException rather than Java.IO.IOException.
        /// </summary>
        public Stream Open(string fileName) => File.OpenRead(System.IO.Path.Combine(Root, fileName));
    }

    [Register("android/content/res/Configuration", DoNotGenerateAcw = true)]
    public class Configuration : Java.Lang.Object
    {
        public ScreenLayout ScreenLayout { get; set; }
        public Orientation Orientation { get; set; }
        public int SmallestScreenWidthDp { get; set; }

        /// <summary>The configuration of the stand-in screen (env STANDIN_SCREEN: phone or tablet).</summary>
        internal static Configuration FromScreen()
        {
            var screen = ScreenSpec.Current;
            // Long is set by orientation here, whereas Android derives it from the ratio of the
            // screen's long and short sides, whatever the orientation.
            var portrait = screen.HeightDp >= screen.WidthDp;
            return new Configuration
            {
                SmallestScreenWidthDp = Math.Min(screen.WidthDp, screen.HeightDp),
                Orientation = portrait ? Orientation.Portrait : Orientation.Landscape,
                ScreenLayout = (screen.Tablet ? ScreenLayout.SizeLarge : ScreenLayout.SizeNormal) | (portrait ? ScreenLayout.LongNo : ScreenLayout.LongYes),
            };
        }
    }

    /// <summary>The stand-in screen: env STANDIN_SCREEN=phone (360×640 dp) or tablet (800×1280 dp); density 2.</summary>
    internal sealed class ScreenSpec
    {
        public bool Tablet;
        public int WidthDp;
        public int HeightDp;
        public float Density = 2f;

        public static ScreenSpec Current
        {
            get
            {
                var tablet = string.Equals(Environment.GetEnvironmentVariable("STANDIN_SCREEN"), "tablet", StringComparison.OrdinalIgnoreCase);
                return tablet ? new ScreenSpec { Tablet = true, WidthDp = 800, HeightDp = 1280 } : new ScreenSpec { WidthDp = 360, HeightDp = 640 };
            }
        }
    }

    [Flags]
    public enum ScreenLayout
    {
        SizeUndefined = 0,
        SizeSmall = 1,
        SizeNormal = 2,
        SizeLarge = 3,
        SizeXlarge = 4,
        SizeMask = 15,
        LongNo = 16,
        LongYes = 32,
    }

    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2,
        Square = 3,
    }

    [Register("android/content/res/ColorStateList", DoNotGenerateAcw = true)]
    public class ColorStateList : Java.Lang.Object
    {
        readonly int[][] _states;
        readonly int[] _colors;

        public ColorStateList(int[][] states, int[] colors)
        {
            _states = states;
            _colors = colors;
        }

        /// <summary>
        /// Android's default colour is that of an entry with an empty state set, else the first
        /// colour; here it is the last colour, or 0 when there are none.
        /// </summary>
        public int DefaultColor => _colors.Length > 0 ? _colors[_colors.Length - 1] : 0;

        /// <summary>The colour of the first state set that the given states satisfy (an id below 0 must be absent).</summary>
        public int GetColorForState(int[] stateSet, int defaultColor)
        {
            for (var i = 0; i < _states.Length; i++)
            {
                var ok = true;
                foreach (var s in _states[i])
                    ok &= s > 0 ? Array.IndexOf(stateSet, s) >= 0 : Array.IndexOf(stateSet, -s) < 0;
                if (ok)
                    return _colors[i];
            }
            return defaultColor;
        }

        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(new[] { new int[0] }, new[] { color.ToArgb() });
    }
}

namespace Android.Content.PM
{
    [Register("android/content/pm/PackageManager", DoNotGenerateAcw = true)]
    public class PackageManager : Java.Lang.Object
    {
        /// <summary>The app's package information, as its manifest gives it.</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo
        {
            PackageName = packageName,
            VersionName = Device.VersionName,
            ApplicationInfo = new ApplicationInfo(Device.Label),
        };
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public ApplicationInfo ApplicationInfo { get; set; }
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        readonly string _label;

        public ApplicationInfo(string label) => _label = label;

        public string LoadLabel(PackageManager pm) => _label;
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        MetaData = 128,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }
}
