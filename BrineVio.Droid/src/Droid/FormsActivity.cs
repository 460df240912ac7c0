/*
 * Main launcher activity that hosts the MvvmCross Forms app. OnCreate chooses the splash path and
 * sets the tab and toolbar layouts before base creation, then starts notifications, popups and the
 * Raygun pulse. It forwards permission results to Xamarin.Essentials and pauses and resumes the
 * Google camera renderer along with the activity. Colour picker dialog results go to the
 * ColorPickerImplementation registered in IoC.
 */
using Acr.UserDialogs;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.SplashScreen;
using Com.Jaredrummler.Android.Colorpicker;
using MvvmCross;
using MvvmCross.Forms.Platforms.Android.Core;
using MvvmCross.Forms.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Core;
using Seldenor.CameraView.Android;
using Seldenor.DrawingView.Android.ColorPicker;
using BrineVio.Droid.Helpers;
using Mindscape.Raygun4Net;
using Rg.Plugins.Popup;
using Xamarin.Essentials;
using static Android.OS.PowerManager;

namespace BrineVio.Droid
{
    [Activity(
        Label = "@string/app_name",
        MainLauncher = true,
        Theme = "@style/AppTheme.Splash",
        LaunchMode = LaunchMode.SingleTask,
        Icon = "@mipmap/ic_launcher",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        RoundIcon = "@mipmap/ic_launcher_round"
    )]
    [Preserve(AllMembers = true)]
	public class FormsActivity : MvxFormsAppCompatActivity, IColorPickerDialogListener
	{
		protected override void OnCreate(Bundle bundle)
		{
			// With the system splash API, MvvmCross setup is forced to finish here before the
			// splash is installed; otherwise the splash theme is simply swapped for AppTheme.
			if (ApiHelper.HasSystemSplashScreen)
			{
				var setupSingleton = MvxAndroidSetupSingleton.EnsureSingletonAvailable(this);
				setupSingleton.EnsureInitialized();
				SplashScreen.InstallSplashScreen(this);
			}
			else
			{
				SetTheme(Resource.Style.AppTheme);
			}

			// Both layouts must be assigned before base.OnCreate, which inflates the Forms tab bar
			// and toolbar from them.
			TabLayoutResource = Resource.Layout.Tabbar;
			ToolbarResource = Resource.Layout.Toolbar;

			base.OnCreate(bundle);
			NotificationsHelper.Init();
			Popup.Init(this);
			var client = RaygunClient.Current;// Setup the raygun client
			client.AttachPulse(this);// attach pulse
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
		{
			// Xamarin.Essentials sees the result before the base activity does.
			Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
		}

		protected override void OnResume()
		{
			base.OnResume();
			GoogleCameraViewRenderer.Instance?.OnResume();
		}

		protected override void OnPause()
		{
			// The renderer pauses before the activity, the reverse of OnResume, where it resumes
			// after it; the null-conditional skips both when no renderer instance exists.
			GoogleCameraViewRenderer.Instance?.OnPause();
			base.OnPause();
		}

		// IColorPickerDialogListener
		public void OnColorSelected(int dialogId, int color)
		{
			// Acts only when the registered IColorPicker is the Android ColorPickerImplementation;
			// the dialog id is ignored.
			if (Mvx.IoCProvider.Resolve<IColorPicker>() is ColorPickerImplementation colorPickerImplementation)
			{
				colorPickerImplementation.SetResult(new global::Android.Graphics.Color(color));
			}
		}

		// IColorPickerDialogListener
		public void OnDialogDismissed(int dialogId)
		{
			if (Mvx.IoCProvider.Resolve<IColorPicker>() is ColorPickerImplementation colorPickerImplementation)
			{
				colorPickerImplementation.SetDismissed();
			}
		}
	}
}
