using System;
using Android.App;
using Android.Content;
using BrineVio.Core;
using BrineVio.Core.Adapters;
using BrineVio.Droid;
using BrineVio.Droid.Adapters;
using BrineVio.Raygun;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Seldenor.PasswordAutofill.Android;
using Seldenor.PasswordAutofill.Core;
using Xamarin.Essentials.Interfaces;
using Essentials = Xamarin.Essentials.Implementation;

namespace BrineVio.Tests.Support
{
    /// <summary>
    /// The app's container built in-process the way the start builds it, without the Forms screen: MainApplication's
    /// OnCreate and a resumed activity, Setup's platform registrations (dialogs given by the test), then AusmassCoreApp.
    /// </summary>
    public static class UserAuthSpeechApp
    {
        /// <summary>Settings live in dataFolder; hosts maps the app's fixed hosts to the stand-in server.</summary>
        public static IMvxIoCProvider Start(string dataFolder, string hosts, IExtendedUserDialogs dialogs = null)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataFolder);
            Environment.SetEnvironmentVariable("STANDIN_HOSTS", hosts);
            var ins = new Instrumentation();
            var app = ins.NewApplication(typeof(MainApplication), null);
            ins.CallApplicationOnCreate(app);
            var act = ins.NewActivity(typeof(Activity), app, new Intent("android.intent.action.MAIN"));
            ins.CallActivityOnCreate(act, null);
            ins.CallActivityOnResume(act);

            var ioc = MvxIoCProvider.Initialize();
            ioc.RegisterSingleton(ioc);
            ioc.RegisterSingleton<ILoggerFactory>(NullLoggerFactory.Instance);
            ioc.RegisterType(typeof(ILogger<>), typeof(Logger<>));
            ioc.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService(new MvxViewModelLoader(), null, ioc));
            var raygun = new RaygunAdapter(NullLoggerFactory.Instance);
            ioc.RegisterType<IAudioRecordingAdapter, AudioRecordingAdapter>();
            ioc.RegisterType<IDeviceInfoAdapter, DeviceInfoAdapter>();
            ioc.RegisterType<ILocaleAdapter, LocaleAdapter>();
            ioc.RegisterType<INativeHttpAdapter, NativeHttpAdapter>();
            ioc.RegisterType<INetworkStatsAdapter>(() => raygun);
            ioc.RegisterType<IExceptionReporterAdapter>(() => raygun);
            ioc.RegisterType<IActivityIndicatorViewAdapter, ActivityIndicatorViewAdapter>();
            ioc.RegisterType<ILocalFileStorageAdapter, LocalFileStorageAdapter>();
            ioc.RegisterSingleton<IPreferences>(() => new Essentials.PreferencesImplementation());
            ioc.RegisterSingleton<IConnectivity>(() => new Essentials.ConnectivityImplementation());
            ioc.RegisterSingleton<IPermissions>(() => new Essentials.PermissionsImplementation());
            ioc.RegisterSingleton<IPasswordAutofillAdapter>(() => new PasswordAutofillAdapter());
            if (dialogs != null)
            {
                ioc.RegisterSingleton(dialogs);
            }

            var core = ioc.IoCConstruct<AusmassCoreApp>();
            ioc.RegisterSingleton<IMvxApplication>(core);
            core.Initialize();
            return ioc;
        }

        /// <summary>STANDIN_HOSTS sending the login, licence and speech hosts to baseUrl.</summary>
        public static string Hosts(string baseUrl) => string.Join(";", Array.ConvertAll(
            new[] { "login.portal.example", "info.service.example", "westeurope.api.cognitive.microsoft.com", "westeurope.stt.speech.microsoft.com" },
            h => $"{h}={baseUrl}"));
    }
}
