// Stand-in for MvvmCross.Forms (not served here): the activity that hosts a Forms app. On create it makes sure
// the setup has run, loads the setup's Forms application and starts the app (navigation to the first view model).
using Android.OS;
using MvvmCross.Forms.Core;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.ViewModels;
using Xamarin.Forms.Platform.Android;
using AndroidForms = Xamarin.Forms.Platform.Android.Forms;

namespace MvvmCross.Forms.Platforms.Android.Views
{
    public class MvxFormsAppCompatActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            var setupSingleton = MvxAndroidSetupSingleton.EnsureSingletonAvailable(this);
            setupSingleton.EnsureInitialized();

            // Forms was initialized by the setup, perhaps for an earlier activity: this one becomes its context.
            AndroidForms.Init(this, bundle);
            LoadApplication(((IMvxFormsSetup)setupSingleton.Setup).FormsApplication);

            var appStart = Mvx.IoCProvider.Resolve<IMvxAppStart>();
            if (!appStart.IsStarted)
                appStart.Start();
        }
    }
}
