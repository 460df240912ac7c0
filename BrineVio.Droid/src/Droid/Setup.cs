/*
 * MvvmCross Forms setup for Android. It creates the extended view presenter and also registers it
 * as IMvxFormsViewPresenter, and it configures Serilog logging to the Android log. It maps each
 * view model to its Forms page. During first-chance initialization it starts custom renderers and
 * registers platform adapters and Xamarin.Essentials services in IoC. The Raygun adapter is
 * created once, on first use, and serves three adapter interfaces.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Forms.Platforms.Android.Core;
using MvvmCross.Forms.Platforms.Android.Presenters;
using MvvmCross.Forms.Presenters;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Presenters;
using BrineVio.Core;
using Xamarin.Forms;
using EssentialsImplementation = Xamarin.Essentials.Implementation;
using DialogsAdapters = BrineVio.Droid.Adapters.Dialogs;
using BrineVio.Core.Adapters;
using BrineVio.Droid.Adapters;
using BrineVio.Core.ViewModels.Main;
using BrineVio.Core.ViewModels.Projects;
using BrineVio.Core.Views.Pages.Main;
using BrineVio.Core.Views.Pages.Projects;
using BrineVio.Core.ViewModels.Projects.ProjectData;
using BrineVio.Core.Views.Pages.Projects.ProjectData;
using BrineVio.Core.ViewModels.UserAuth;
using BrineVio.Core.Views.Pages.UserAuth;
using BrineVio.PDF;
using BrineVio.Core.Views.Pages.Formula;
using BrineVio.Core.ViewModels.Formula;
using BrineVio.Core.Views.Pages.PDF;
using BrineVio.Core.ViewModels.PDF;
using Microsoft.Extensions.Logging;
using Serilog;
using Serilog.Extensions.Logging;
using BrineVio.Core.ViewModels.Signature;
using BrineVio.Core.Views.Pages.Signature;
using BrineVio.Core.ViewModels.Projects.ProjectData.KMSelector;
using BrineVio.Core.Views.Pages.Projects.ProjectData.KMSelector;
using BrineVio.Core.ViewModels.Projects.ProjectData.Filter;
using BrineVio.Core.Views.Pages.Projects.ProjectData.Filter;
using Seldenor.PdfView.Android;
using Seldenor.CheckBox.Android;
using Seldenor.SignatureView.Android;
using BrineVio.Droid.Helpers;
using Xamarin.Essentials.Interfaces;
using BrineVio.Raygun;
using Seldenor.DrawingView.Android;
using BrineVio.Core.ViewModels.Speech;
using BrineVio.Core.Views.Pages.Speech;
using BrineVio.Core.ViewModels.Projects.ProjectData.Creator;
using BrineVio.Core.Views.Pages.Projects.ProjectData.Creator;
using BrineVio.Core.ViewModels.Projects.ProjectData.PDF;
using BrineVio.Core.Views.Pages.Projects.ProjectData.PDF;
using BrineVio.Core.Views.Pages.Projects.MeasurementData;
using BrineVio.Core.ViewModels.Projects.MeasurementData;
using BrineVio.Core.ViewModels.Settings;
using BrineVio.Core.Views.Pages.Settings;
using BrineVio.Core.ViewModels.Camera;
using BrineVio.Core.Views.Pages.Camera;
using BrineVio.Core.ViewModels.Drawing;
using BrineVio.Core.Views.Pages.Drawing;
using Seldenor.CameraView.Android;
using BrineVio.Droid.Adapters.Dialogs;
using Seldenor.DrawingView.Android.ColorPicker;
using Seldenor.PasswordAutofill.Core;
using Seldenor.PasswordAutofill.Android;
using FFImageLoading.Forms.Platform;
using Seldenor.FormsKit.Android;

namespace BrineVio.Droid
{
    [Preserve(AllMembers = true)]
	public class Setup : MvxFormsAndroidSetup<AusmassCoreApp, AusmassFormsApp>
	{
		RaygunAdapter _raygunAdapter;
		/// <summary>
		/// ILoggerFactory is resolved only when an adapter is first requested, and ??= keeps one
		/// instance shared for network stats, view stats and exception reporting.
		/// </summary>
		RaygunAdapter RaygunAdapter => _raygunAdapter ??= new RaygunAdapter(Mvx.IoCProvider.Resolve<ILoggerFactory>());

		protected override IMvxAndroidViewPresenter CreateViewPresenter()
		{
			var presenter = new ExtendedMvxFormsAndroidViewPresenter(GetViewAssemblies(), FormsApplication);
			// Also registered under the Forms presenter interface, so code that resolves
			// IMvxFormsViewPresenter gets this same instance.
			Mvx.IoCProvider.RegisterSingleton<IMvxFormsViewPresenter>(presenter);
			return presenter;
		}

#nullable enable

		protected override ILoggerProvider? CreateLogProvider()
		{
			// Passing no logger and false for dispose makes the provider write through the static
			// Log.Logger that CreateLogFactory sets.
			return new SerilogLoggerProvider(null, false);
		}

		protected override ILoggerFactory? CreateLogFactory()
		{
			// Debug level and above goes to the Android log; the global logger is set before the
			// factory is built, and with a null logger that factory also writes through
			// Log.Logger.
			Log.Logger = new LoggerConfiguration()
				.MinimumLevel.Debug()
				.WriteTo.AndroidLog()
				.CreateLogger();

			return new SerilogLoggerFactory(null, false);
		}

		// View pages aren't associated with Strongly Typed view models automatically
		protected override IDictionary<Type, Type> InitializeLookupDictionary(IMvxIoCProvider ioCProvider)
		{
			// Keys are view model types and values are the Forms page types the presenter creates
			// for them.
			var result = new Dictionary<Type, Type>
			{
				[typeof(LoginViewModel)] = typeof(LoginPage),
				[typeof(MainViewModel)] = typeof(MainPage),
				[typeof(MainMenuViewModel)] = typeof(MainMenuPage),
				[typeof(ProjectListViewModel)] = typeof(ProjectListPage),
				[typeof(ProjectDataViewModel)] = typeof(ProjectDataPage),
				[typeof(FormulaEditorViewModel)] = typeof(FormulaEditorPage),
				[typeof(PdfViewerViewModel)] = typeof(PdfViewerPage),
				[typeof(SignatureViewModel)] = typeof(SignaturePage),
				[typeof(ProjectDataKMSelectorViewModel)] = typeof(ProjectDataKMSelectorPage),
				[typeof(ProjectDataFilterViewModel)] = typeof(ProjectDataFilterPage),
				[typeof(SpeechToTextViewModel)] = typeof(SpeechToTextPage),
				[typeof(MeasurementCreatorViewModel)] = typeof(MeasurementCreatorPage),
				[typeof(ProjectPdfGeneratorViewModel)] = typeof(ProjectPdfGeneratorPage),
				[typeof(SettingsViewModel)] = typeof(SettingsPage),
				[typeof(CameraViewModel)] = typeof(CameraPage),
				[typeof(DrawingViewModel)] = typeof(DrawingPage),
			};

			// Smallest width in dp does not change with orientation, so a device gets the same
			// page either way; for example, a 600dp tablet gets the tablet page and a 411dp phone
			// gets the phone page.
			var smallestWidthDp = ApplicationContext.Resources.Configuration.SmallestScreenWidthDp;

			if (smallestWidthDp >= 600)
				result.Add(typeof(MeasurementViewModel), typeof(MeasurementDataTabletPage));
			else
				result.Add(typeof(MeasurementViewModel), typeof(MeasurementDataPhonePage));

			return result;
		}

		// Specialized initialization required to inject some 3rd party objects (Xamarin Forms Renderers)
		protected override void InitializeFirstChance(IMvxIoCProvider ioCProvider)
		{
			// Base initialization runs first, then the renderers are initialized before pages that
			// use them are shown.
			base.InitializeFirstChance(ioCProvider);

			PdfViewRenderer.Init();
			CheckBoxRenderer.Init();
			SignatureViewRenderer.Init();

			// Passed as callbacks rather than values, so the dialogs service and the current
			// activity are looked up each time the renderer calls them, along with the icon font
			// asset path.
			DrawingViewRenderer.Init(() =>
			{
				return Mvx.IoCProvider.Resolve<IExtendedUserDialogs>();
			}, () => Xamarin.Essentials.Platform.CurrentActivity, () =>
			{
				return "Fonts/fontawesome-free-solid-5.7.2.ttf";
			});

			GoogleCameraViewRenderer.Init(() => "Fonts/fontawesome-free-solid-5.7.2.ttf");
			
			ExtendedEntryRenderer.Init();

			// RegisterType creates a new instance on each resolve; the three Raygun-backed
			// factories instead all return the one shared RaygunAdapter.
			Mvx.IoCProvider.RegisterType<IAudioRecordingAdapter, AudioRecordingAdapter>();
			Mvx.IoCProvider.RegisterType<IDeviceInfoAdapter, DeviceInfoAdapter>();
			Mvx.IoCProvider.RegisterType<ILocaleAdapter, LocaleAdapter>();
			Mvx.IoCProvider.RegisterType<INativeHttpAdapter, NativeHttpAdapter>();
			Mvx.IoCProvider.RegisterType<INetworkStatsAdapter>(() => RaygunAdapter);
			Mvx.IoCProvider.RegisterType<IViewStatsAdapter>(() => RaygunAdapter);
			Mvx.IoCProvider.RegisterType<IExceptionReporterAdapter>(() => RaygunAdapter);
			Mvx.IoCProvider.RegisterType<IActivityIndicatorViewAdapter, ActivityIndicatorViewAdapter>();
			Mvx.IoCProvider.RegisterType<ILocalFileStorageAdapter, LocalFileStorageAdapter>();
			Mvx.IoCProvider.RegisterType<ISharingAdapter, SharingAdapter>();
			Mvx.IoCProvider.RegisterType<IXfiniumPdfAdapter, XfiniumPdfAdapter>();
			Mvx.IoCProvider.RegisterType<IVirtualKeyboardAdapter, VirtualKeyboadAdapter>();
			Mvx.IoCProvider.RegisterType<IAppInfoAdapter, AppInfoAdapter>();

			// Lazy singletons are built on first resolve and then shared; the dialogs adapter
			// takes a callback so it looks up the current activity whenever it needs one.
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPreferences>(() => new EssentialsImplementation.PreferencesImplementation());
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IExtendedUserDialogs>(() => new ExtendedUserDialogsAdapter(() => Xamarin.Essentials.Platform.CurrentActivity));
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMediaPicker>(() => new EssentialsImplementation.MediaPickerImplementation());
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IConnectivity>(() => new EssentialsImplementation.ConnectivityImplementation());
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPermissions>(() => new EssentialsImplementation.PermissionsImplementation());
			// FormsActivity resolves this same instance to deliver colour picker dialog results.
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IColorPicker, ColorPickerImplementation>();
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPasswordAutofillAdapter>(() => new PasswordAutofillAdapter());
		}
	}
}
