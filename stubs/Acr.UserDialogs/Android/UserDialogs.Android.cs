// Stand-in for Acr.UserDialogs (not served here): Android start-up. The application's activities are followed so
// dialogs are shown on the activity on top.
using System;
using Android.App;

namespace Acr.UserDialogs
{
    public static partial class UserDialogs
    {
        public static void Init(Application application)
        {
            var tracker = new TopActivityTracker();
            application.RegisterActivityLifecycleCallbacks(tracker);
            Instance = new UserDialogsImpl(() => tracker.TopActivity);
        }
    }

    /// <summary>The activity created or resumed last and not destroyed since.</summary>
    sealed class TopActivityTracker : Java.Lang.Object, Application.IActivityLifecycleCallbacks
    {
        WeakReference<Activity> _top;

        public Activity TopActivity => _top != null && _top.TryGetTarget(out var activity) ? activity : null;

        void Set(Activity activity) => _top = new WeakReference<Activity>(activity);

        public void OnActivityCreated(Activity activity, Android.OS.Bundle savedInstanceState) => Set(activity);

        public void OnActivityStarted(Activity activity)
        {
        }

        public void OnActivityResumed(Activity activity) => Set(activity);

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityStopped(Activity activity)
        {
        }

        public void OnActivitySaveInstanceState(Activity activity, Android.OS.Bundle outState)
        {
        }

        public void OnActivityDestroyed(Activity activity)
        {
            if (TopActivity == activity)
                _top = null;
        }
    }
}
