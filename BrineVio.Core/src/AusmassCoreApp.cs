using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using BrineVio.Core.Adapters;
using BrineVio.Core.Helpers;
using BrineVio.Core.Models.Azure.Filters;
using BrineVio.Core.Services.API;
using BrineVio.Core.Services.Azure;
using BrineVio.Core.Services.Calculator;
using BrineVio.Core.Services.CognitiveApi;
using BrineVio.Core.Services.PDF;
using BrineVio.Core.Services.Pictures;
using BrineVio.Core.Services.Projects;
using BrineVio.Core.Services.Signature;
using BrineVio.Core.Services.Speech;
using BrineVio.Core.Services.UserAuth;
using BrineVio.Core.ViewModels.Main;
using BrineVio.Core.ViewModels.Projects.ProjectData.Services;
using BrineVio.Core.ViewModels.UserAuth;
using Xamarin.Essentials.Interfaces;
using EssentialsImplementation = Xamarin.Essentials.Implementation;

using static BrineVio.Core.AResources.Constants.Constants;

namespace BrineVio.Core
{
    /// <summary>
    /// The shared app: registers the services the view models inject and picks the first view
    /// model. The platform setup has already registered the platform adapters, the Essentials
    /// preferences, media picker, connectivity and permissions, the dialogs and the logger
    /// factory before Initialize runs.
    /// </summary>
    public class AusmassCoreApp : MvxApplication
    {
        public override void Initialize()
        {
            RegisterSettings();
            RegisterServices();
            RegisterViewModelServices();

            RegisterStart();
        }

        #region Registrations

        private void RegisterSettings()
        {
            // One in-memory store for the whole run, and one settings adapter, because it keeps the
            // UsePermanentSettings choice.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IInMemorySettings, InMemorySettings>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISettingsAdapter, SettingsAdapter>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IDeviceInfo>(() => new EssentialsImplementation.DeviceInfoImplementation());
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAppInfo>(() => new EssentialsImplementation.AppInfoImplementation());
        }

        private void RegisterServices()
        {
            // Login and licence API: one HttpClient for the life of the app.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISeldenorUriBuilder, SeldenorUriBuilder>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IApiService, ApiService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ILicenseValidationService, LicenseValidationService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IUserAuthService, UserAuthService>();

            // Azure: one client with its offline store, and one sync service, whose running flags
            // the views bind to.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAzureEasyTablesService, AzureEasyTablesService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAzureBlobStorageService, AzureBlobStorageService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAzureTablesFilterFactory, AzureTablesFilterFactory>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAzureSyncService, AzureSyncService>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPicturesService, PicturesService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IProjectsService, ProjectsService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IProjectFacade, ProjectFacade>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPdfGeneratorService, PdfGeneratorService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISignatureService, SignatureService>();

            // Speech: the key and endpoints are configuration, so these two are built by hand.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ICognitiveApiAuthenticationService>(() =>
                new CognitiveApiAuthenticationService(
                    Mvx.IoCProvider.Resolve<INativeHttpAdapter>(),
                    Mvx.IoCProvider.Resolve<ILoggerFactory>().CreateLogger<CognitiveApiAuthenticationService>(),
                    SpeechApiKey,
                    SpeechAuthenticationTokenEndpoint));
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ICognitiveSpeechToTextService>(() =>
                new CognitiveSpeechToTextService(
                    Mvx.IoCProvider.Resolve<ICognitiveApiAuthenticationService>(),
                    Mvx.IoCProvider.Resolve<INativeHttpAdapter>(),
                    Mvx.IoCProvider.Resolve<ILoggerFactory>().CreateLogger<CognitiveSpeechToTextService>(),
                    SpeechRecognitionEndpoint));
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISpeechToTextService, SpeechToTextService>();

            // Each view model gets its own engine: it keeps the keys pressed so far.
            Mvx.IoCProvider.RegisterType<ICalculatorEngine, CalculatorEngine>();
        }

        private void RegisterViewModelServices()
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IProjectDataViewModelFilterService, ProjectDataViewModelFilterService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IProjectDataViewModelSearchService, ProjectDataViewModelSearchService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IProjectDataViewModelService, ProjectDataViewModelService>();
        }

        /// <summary>
        /// A stored user starts at the main page, anyone else at the login page. A user id is
        /// stored only by a login that passed the licence check, and a login that was not kept
        /// lives in memory only, so after a restart it starts at the login page again.
        /// </summary>
        private void RegisterStart()
        {
            if (Mvx.IoCProvider.Resolve<IUserAuthService>().IsAuthenticated)
            {
                RegisterCustomAppStart<ExtendedAppStart<MainViewModel>>();
            }
            else
            {
                RegisterCustomAppStart<ExtendedAppStart<LoginViewModel>>();
            }
        }

        #endregion // Registrations
    }
}
