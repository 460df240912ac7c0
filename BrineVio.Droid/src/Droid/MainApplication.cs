/*
 * Application class whose OnCreate, after base initialization, sets up in order Raygun crash
 * reporting, the Azure Mobile Services client, Acr user dialogs, FFImageLoading's cached image
 * renderer and Xamarin.Essentials, before any activity is created.
 */
using Acr.UserDialogs;
using Android.App;
using Android.OS;
using Android.Graphics;
using Android.Runtime;
using Mindscape.Raygun4Net;
using Mindscape.Raygun4Net.Xamarin;
using Microsoft.WindowsAzure.MobileServices;
using FFImageLoading.Forms.Platform;
using MvvmCross;
using Xamarin.Essentials;

namespace BrineVio.Droid
{
    [Preserve(AllMembers = true)]
	[Application(
        AllowBackup = true,
        LargeHeap = true,
        Label = "@string/app_name",
        Debuggable = false,
        Icon = "@mipmap/ic_launcher",
        UsesCleartextTraffic = true,
        RoundIcon = "@mipmap/ic_launcher_round"
    )]
    public class MainApplication : Application
	{
		/// <summary>
		/// Initialize returns the client, and AttachCrashReporting then hooks it to report
		/// unhandled exceptions.
		/// </summary>
		void InitRaygun() => RaygunClient.Initialize("YOUR_RAYGUN_API_KEY").AttachCrashReporting();
		void InitAzureClient() => CurrentPlatform.Init();
		void InitAcrDialogs() => UserDialogs.Init(this);
		void InitFFImageLoading() => CachedImageRenderer.Init(true);
		void InitEssentials() => Platform.Init(this);

		public MainApplication(nint handle, JniHandleOwnership transer) : base(handle, transer)
		{
		}

		public override void OnCreate()
		{
			// Base creation comes first, because the dialogs and Essentials initializers take this
			// Application as their context.
			base.OnCreate();
			InitRaygun();
			InitAzureClient();
			InitAcrDialogs();
			InitFFImageLoading();
			InitEssentials();
		}
	}
}
