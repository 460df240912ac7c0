// Stand-in for Xamarin.Forms' Android start-up (not usable here): Forms.Init gives Xamarin.Forms its platform
// services (RuntimePlatform "Android", main-thread dispatch and timers on StandInLooper.Main, named sizes,
// system styles, device info and idiom from the stand-in screen) and registers the renderers, cells, image
// handlers and effects that the loaded assemblies export; Application.Properties are kept in the app's files folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class Forms
    {
        static Context s_context;

        public static bool IsInitialized { get; private set; }

        /// <summary>The context Forms was initialised with (the activity).</summary>
        public static Context Context => s_context;

        public static void Init(Context activity, Bundle bundle)
        {
            Init(activity, bundle, null);
        }

        public static void Init(Context activity, Bundle bundle, Assembly resourceAssembly)
        {
            if (activity == null)
                throw new ArgumentNullException(nameof(activity));

            s_context = activity;
            StandInLooper.Main.Prepare();

            if (IsInitialized)
                return;

            // Android loads all of the app's assemblies at start: the ones the app references are loaded here, so
            // the exports in them are found.
            LoadReferencedAssemblies(activity.GetType().Assembly, resourceAssembly, Assembly.GetEntryAssembly());

            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(IsTablet() ? TargetIdiom.Tablet : TargetIdiom.Phone);
            // Flow direction is always left-to-right in this stub, whatever the device's layout
            // direction. Xamarin.Forms takes it from the activity's configuration instead.
            Device.SetFlowDirection(FlowDirection.LeftToRight);

            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            DependencyService.Register<IDeserializer, Deserializer>();

            if (resourceAssembly != null)
                Registrar.ExtraAssemblies = new[] { resourceAssembly };
            Registrar.RegisterAll(new[]
            {
                typeof(ExportRendererAttribute),
                typeof(ExportCellAttribute),
                typeof(ExportImageSourceHandlerAttribute),
            });

            IsInitialized = true;
        }

        public static void SetFlags(params string[] flags) => Device.SetFlags(flags);

        internal static float Density
        {
            get
            {
                var metrics = (s_context ?? global::Android.App.Application.Context)?.Resources?.DisplayMetrics;
                return metrics != null && metrics.Density > 0 ? metrics.Density : 1f;
            }
        }

        /// <summary>A tablet by its smallest width, as the stand-in screen (STANDIN_SCREEN) sets it.</summary>
        static bool IsTablet() => (s_context ?? global::Android.App.Application.Context).Resources.Configuration.SmallestScreenWidthDp >= 600;

        static void LoadReferencedAssemblies(params Assembly[] roots)
        {
            Assembly[] loaded = AppDomain.CurrentDomain.GetAssemblies();
            var seen = new HashSet<string>(loaded.Select(a => a.GetName().Name));
            var pending = new Queue<Assembly>(roots.Concat(loaded).Where(a => a != null && !a.IsDynamic && !IsFrameworkAssembly(a.GetName().Name)));
            while (pending.Count > 0)
            {
                foreach (AssemblyName reference in pending.Dequeue().GetReferencedAssemblies())
                {
                    if (!seen.Add(reference.Name) || IsFrameworkAssembly(reference.Name))
                        continue;
                    try
                    {
                        pending.Enqueue(Assembly.Load(reference));
                    }
                    catch (Exception)
                    {
                        // An assembly that cannot be loaded holds nothing the app can use.
                    }
                }
            }
        }

        static bool IsFrameworkAssembly(string name) =>
            name.StartsWith("System", StringComparison.Ordinal) || name.StartsWith("Microsoft.", StringComparison.Ordinal)
            || name == "mscorlib" || name == "netstandard";
    }

    /// <summary>Xamarin.Forms' platform services on the stand-in Android.</summary>
    public class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient s_http = new HttpClient();

        public bool IsInvokeRequired => !StandInLooper.Main.IsMainThread;

        /// <summary>
        /// This stub always gives Light. Xamarin.Forms reads the night mode from the activity's
        /// configuration and can give Dark.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => StandInLooper.Main.Post(action);

        public Ticker CreateTicker() => new LooperTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();

        public string GetHash(string input) => Hex(SHA256.HashData(Encoding.UTF8.GetBytes(input)));

        public string GetMD5Hash(string input) => Hex(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        static string Hex(byte[] hash) => Convert.ToHexString(hash).ToLowerInvariant();

        /// <summary>Text sizes in sp, as Android's text appearances give them.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Default:
                    return typeof(Button).IsAssignableFrom(targetElementType) || typeof(Label).IsAssignableFrom(targetElementType) ? 14 : 18;
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 14;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Subtitle:
                    return 16;
                default:
                    throw new ArgumentOutOfRangeException(nameof(size));
            }
        }

        /// <summary>
        /// Every name gives Color.Default in this stub. Xamarin.Forms instead maps its named
        /// Android platform colours to the device's colour resources.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => s_http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage(Path.Combine(FilesFolder(), ".isolated-storage"));

        public void OpenUriAction(Uri uri)
        {
            var context = Forms.Context ?? global::Android.App.Application.Context;
            var intent = new Intent(Intent.ActionView);
            intent.SetData(global::Android.Net.Uri.Parse(uri.ToString()));
            context.StartActivity(intent);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            void Tick()
            {
                if (callback())
                    StandInLooper.Main.PostDelayed(Tick, interval);
            }

            StandInLooper.Main.PostDelayed(Tick, interval);
        }

        public void QuitApplication()
        {
            (Forms.Context as global::Android.App.Activity)?.Finish();
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            Platform.GetNativeSize(view, widthConstraint, heightConstraint);

        static string FilesFolder()
        {
            var context = Forms.Context ?? global::Android.App.Application.Context;
            return context.FilesDir.AbsolutePath;
        }

        /// <summary>The application's store: a folder on the real file system.</summary>
        sealed class FolderStorage : IIsolatedStorageFile
        {
            readonly string _root;

            public FolderStorage(string root)
            {
                _root = root;
                Directory.CreateDirectory(root);
            }

            string Full(string path) => Path.Combine(_root, path.TrimStart('/', '\\'));

            public Task CreateDirectoryAsync(string path)
            {
                Directory.CreateDirectory(Full(path));
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    /// <summary>The stand-in screen as Xamarin.Forms sees it.</summary>
    public class AndroidDeviceInfo : DeviceInfo
    {
        static global::Android.Util.DisplayMetrics Metrics =>
            (Forms.Context ?? global::Android.App.Application.Context).Resources.DisplayMetrics;

        public override Size PixelScreenSize => new Size(Metrics.WidthPixels, Metrics.HeightPixels);

        public override Size ScaledScreenSize => new Size(Metrics.WidthPixels / ScalingFactor, Metrics.HeightPixels / ScalingFactor);

        public override double ScalingFactor => Metrics.Density > 0 ? Metrics.Density : 1;

        public AndroidDeviceInfo()
        {
            CurrentOrientation = Metrics.HeightPixels >= Metrics.WidthPixels ? DeviceOrientation.Portrait : DeviceOrientation.Landscape;
        }
    }

    /// <summary>Animation frames, about 60 a second, on the main loop while an animation runs.</summary>
    sealed class LooperTicker : Ticker
    {
        static readonly TimeSpan Frame = TimeSpan.FromMilliseconds(16);
        readonly System.Diagnostics.Stopwatch _clock = System.Diagnostics.Stopwatch.StartNew();
        readonly Action _tick;
        bool _enabled;

        public LooperTicker()
        {
            _tick = Tick;
        }

        protected override void EnableTimer()
        {
            if (_enabled)
                return;
            _enabled = true;
            StandInLooper.Main.PostDelayed(_tick, Frame);
        }

        protected override void DisableTimer()
        {
            _enabled = false;
            StandInLooper.Main.Remove(_tick);
        }

        void Tick()
        {
            if (!_enabled)
                return;
            SendSignals(_clock.ElapsedMilliseconds);
            if (_enabled)
                StandInLooper.Main.PostDelayed(_tick, Frame);
        }
    }

    /// <summary>Application.Properties, kept as Android keeps them: a file in the app's own files folder.</summary>
    public class Deserializer : IDeserializer
    {
        static string PropertyStore => Path.Combine((Forms.Context ?? global::Android.App.Application.Context).FilesDir.AbsolutePath, "PropertyStore.forms");

        static readonly DataContractSerializer s_serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(PropertyStore))
                return Task.FromResult<IDictionary<string, object>>(null);
            using (FileStream stream = File.OpenRead(PropertyStore))
                return Task.FromResult<IDictionary<string, object>>((Dictionary<string, object>)s_serializer.ReadObject(stream));
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            using (FileStream stream = File.Create(PropertyStore))
                s_serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            return Task.CompletedTask;
        }
    }

    /// <summary>The system styles behind Device.Styles, sized like Android's text appearances.</summary>
    public class ResourcesProvider : ISystemResourcesProvider
    {
        ResourceDictionary _dictionary;

        public IResourceDictionary GetSystemResources()
        {
            if (_dictionary != null)
                return _dictionary;

            // Sizes and weights here are fixed numbers. Xamarin.Forms builds these styles from the
            // text appearances of the activity's theme.
            _dictionary = new ResourceDictionary
            {
                [Device.Styles.TitleStyleKey] = LabelStyle(22, FontAttributes.Bold),
                [Device.Styles.SubtitleStyleKey] = LabelStyle(18, FontAttributes.None),
                [Device.Styles.BodyStyleKey] = LabelStyle(14, FontAttributes.None),
                [Device.Styles.CaptionStyleKey] = LabelStyle(12, FontAttributes.None),
                [Device.Styles.ListItemTextStyleKey] = LabelStyle(16, FontAttributes.None),
                [Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14, FontAttributes.None),
            };
            return _dictionary;
        }

        static Style LabelStyle(double size, FontAttributes attributes)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = size });
            style.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = attributes });
            return style;
        }
    }
}
