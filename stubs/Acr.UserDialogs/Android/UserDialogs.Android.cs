// Stand-in for Acr.UserDialogs (not served here): Android start-up. The application's activities are followed so
// dialogs are shown on the activity on top.
using Android.App;

namespace Acr.UserDialogs
{
    public static partial class UserDialogs
    {
        public static void Init(Application application)
        {
            var tracker = new StandInActivityTracker();
            application.RegisterActivityLifecycleCallbacks(tracker);
            Instance = new UserDialogsImpl(() => tracker.TopActivity);
        }
    }
}
