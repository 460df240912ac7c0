/*
 * Stands up the core app's service container for tests, with its own folders. The constructor
 * moves HOME and XDG_DATA_HOME to Root and starts a fresh MvvmCross IoC container. It registers
 * logging, navigation and the platform adapters there and then lets AusmassCoreApp register its
 * services. Tests reach services through Get, build objects with their dependencies through Make,
 * and read or write local sync tables through the tables service. Dispose disposes that service
 * and restores the two environment variables. ShownDialogs is handed out as the dialog service so
 * tests can inspect it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using BrineVio.Core;
using BrineVio.Core.Adapters;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Models.Device;
using BrineVio.Core.Models.Dialogs;
using BrineVio.Core.Services.Azure;
using BrineVio.Droid.Adapters;
using BrineVio.Raygun;
using Microsoft.Extensions.Logging;
using Microsoft.WindowsAzure.MobileServices.Sync;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Xamarin.Essentials.Interfaces;
using EssentialsImplementation = Xamarin.Essentials.Implementation;

namespace BrineVio.Tests.Support
{
    /// <summary>
    /// The core app's services as AusmassCoreApp registers them, on a fresh container with the non-screen platform
    /// registrations of BrineVio.Droid's Setup, and its own documents (local store, photos) and app data folders.
    /// </summary>
    public sealed class ProjectsFixture : IDisposable
    {
        /// <summary>
        /// These field initializers run before the constructor changes the variables, as does
        /// Root's, which creates the temporary folder.
        /// </summary>
        private readonly string _home = Environment.GetEnvironmentVariable("HOME");
        private readonly string _data = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public string Root { get; } = Repo.TempFolder();
        public ShownDialogs Dialogs { get; } = new ShownDialogs();

        public ProjectsFixture()
        {
            Environment.SetEnvironmentVariable("HOME", Root);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
            var ioc = MvxIoCProvider.Initialize();
            // The container registers itself, so constructors that ask for it can be resolved.
            ioc.RegisterSingleton(ioc);
            var logs = new LoggerFactory();
            ioc.RegisterSingleton<ILoggerFactory>(logs);
            // Every ILogger<T> becomes a Logger<T>, built from the ILoggerFactory registered just
            // above.
            ioc.RegisterType(typeof(ILogger<>), typeof(Logger<>));
            ioc.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());
            ioc.RegisterSingleton<IMvxViewDispatcher>(new MvxViewDispatcher(null, null));
            // The navigation service is constructed after the loader and dispatcher, so its
            // constructor can be filled from the registrations above.
            ioc.RegisterSingleton<IMvxNavigationService>(ioc.IoCConstruct<MvxNavigationService>());

            // One RaygunAdapter serves both network statistics and exception reporting.
            var raygun = new RaygunAdapter(logs);
            // RegisterType with a factory builds a new instance on each resolve. The
            // LazyConstructAndRegisterSingleton entries below are built once, on first resolve,
            // and Dialogs is this fixture's own instance.
            ioc.RegisterType<IDeviceInfoAdapter>(() => new Device());
            ioc.RegisterType<IVirtualKeyboardAdapter>(() => new Keyboard());
            ioc.RegisterType<ILocaleAdapter, LocaleAdapter>();
            ioc.RegisterType<INativeHttpAdapter, NativeHttpAdapter>();
            ioc.RegisterType<INetworkStatsAdapter>(() => raygun);
            ioc.RegisterType<IExceptionReporterAdapter>(() => raygun);
            ioc.RegisterType<IActivityIndicatorViewAdapter, ActivityIndicatorViewAdapter>();
            ioc.RegisterType<ILocalFileStorageAdapter, LocalFileStorageAdapter>();
            ioc.LazyConstructAndRegisterSingleton<IPreferences>(() => new EssentialsImplementation.PreferencesImplementation());
            ioc.LazyConstructAndRegisterSingleton<IExtendedUserDialogs>(() => Dialogs);
            ioc.LazyConstructAndRegisterSingleton<IConnectivity>(() => new EssentialsImplementation.ConnectivityImplementation());
            // The core app registers last, so its services can depend on the platform
            // registrations above.
            new AusmassCoreApp().Initialize();
        }

        public T Get<T>() where T : class => Mvx.IoCProvider.Resolve<T>();

        /// <summary>
        /// Builds a new T each time, filling its constructor from the container, unlike Get, which
        /// returns what is registered.
        /// </summary>
        public T Make<T>() where T : class => Mvx.IoCProvider.IoCConstruct<T>();

        public Task<IMobileServiceSyncTable<T>> Table<T>() where T : AzureTableModelBase =>
            Get<IAzureEasyTablesService>().GetTableAsync<T>();

        public async Task<T> Insert<T>(T row) where T : AzureTableModelBase
        {
            await (await Table<T>()).InsertAsync(row);
            // Returns the same object that was inserted, so a test can chain the insert and keep
            // using the row.
            return row;
        }

        /// <summary>
        /// The query reads the local sync table, not the server.
        /// </summary>
        public async Task<List<T>> All<T>() where T : AzureTableModelBase =>
            await (await Table<T>()).CreateQuery().ToListAsync();

        /// <summary>A file in the documents folder (photos live under Photos/{nr}[/{id}]).</summary>
        public string File(params string[] path)
        {
            // File is also this method's name, so System.IO.File is written out in full.
            // File("Photos", "10", "a.jpg") creates Root/Documents/Photos/10/a.jpg with a single
            // byte and any missing folders.
            var file = Path.Combine(Root, "Documents", Path.Combine(path));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            System.IO.File.WriteAllBytes(file, new byte[] { 1 });
            return file;
        }

        public void Dispose()
        {
            Get<IAzureEasyTablesService>().Dispose();
            Environment.SetEnvironmentVariable("HOME", _home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _data);
        }

        /// <summary>Dialogs that keep what was shown; an extended confirm answers nothing.</summary>
        public sealed class ShownDialogs : HostUserDialogs, IExtendedUserDialogs
        {
            /// <summary>
            /// Every extended confirm completes at once with null; all other dialogs come from
            /// HostUserDialogs.
            /// </summary>
            public Task<string> ConfirmAsync(ExtendedConfirmConfig config, CancellationToken? cancelToken = default) =>
                Task.FromResult<string>(null);
        }

        /// <summary>
        /// A fixed device: an 800x480 landscape screen with no bars or insets, Android 10 (API 29),
        /// and language de_DE.
        /// </summary>
        private sealed class Device : IDeviceInfoAdapter
        {
            public float ScreenWidthInPoints => 800;
            public float ScreenHeightInPoints => 480;
            public float StatusBarHeightInPoints => 0;
            public float SoftButtonsBarHeightInPoints => 0;
            public float SoftButtonsBarWidthInPoints => 0;
            public DeviceOrientation Orientation => DeviceOrientation.Landscape;
            public Thickness<float>? SafeAreaInsets => null;
            public DeviceInfo DeviceInfo => new DeviceInfo("test", "test", "test");
            public OSInfo OSInfo => new OSInfo(OSType.Android, "10", new Version(29, 0));
            public string DeviceLanguage => "de_DE";
        }

        private sealed class Keyboard : IVirtualKeyboardAdapter
        {
            /// <summary>
            /// Handlers are never stored, so Appearing is never raised; the keyboard has zero
            /// height and duration.
            /// </summary>
            public event EventHandler<bool> Appearing { add { } remove { } }
            public float AnimationDuration => 0;
            public float Height => 0;
        }
    }
}
