// Stand-in for Xamarin.Essentials (its Android build, not usable here): the Android start-up. The application's
// activities are followed so CurrentActivity is the one created or resumed last and not destroyed since.
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static partial class Platform
    {
        static Application s_application;
        static ActivityTracker s_tracker;

        public static Activity CurrentActivity => s_tracker?.Current;

        public static void Init(Application application)
        {
            if (s_tracker != null)
                s_application.UnregisterActivityLifecycleCallbacks(s_tracker);
            s_application = application;
            s_tracker = new ActivityTracker();
            application.RegisterActivityLifecycleCallbacks(s_tracker);
        }

        /// <summary>
        /// The activity passes the permission results on here. The stand-in device answers each request at once
        /// (see Permissions), so no request is left waiting for a result.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        sealed class ActivityTracker : Java.Lang.Object, Application.IActivityLifecycleCallbacks
        {
            WeakReference<Activity> _current;

            public Activity Current => _current != null && _current.TryGetTarget(out var activity) ? activity : null;

            public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => _current = new WeakReference<Activity>(activity);

            public void OnActivityResumed(Activity activity) => _current = new WeakReference<Activity>(activity);

            public void OnActivityDestroyed(Activity activity)
            {
                if (Current == activity)
                    _current = null;
            }

            public void OnActivityStarted(Activity activity)
            {
            }

            public void OnActivityPaused(Activity activity)
            {
            }

            public void OnActivityStopped(Activity activity)
            {
            }

            public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
            {
            }
        }
    }
}
