// Stand-in for Xamarin.Essentials (its Android build, not usable here): the Android start-up. The application's
// activities are followed so CurrentActivity is the one created or resumed last and not destroyed since.
using Android.App;
using Android.Content.PM;

namespace Xamarin.Essentials
{
    public static partial class Platform
    {
        static Application s_application;
        static StandInActivityTracker s_tracker;

        public static Activity CurrentActivity => s_tracker?.TopActivity;

        public static void Init(Application application)
        {
            if (s_tracker != null)
                s_application.UnregisterActivityLifecycleCallbacks(s_tracker);
            s_application = application;
            s_tracker = new StandInActivityTracker();
            application.RegisterActivityLifecycleCallbacks(s_tracker);
        }

        /// <summary>
        /// The activity passes the permission results on here. The stand-in device answers each request at once
        /// (see Permissions), so no request is left waiting for a result.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
