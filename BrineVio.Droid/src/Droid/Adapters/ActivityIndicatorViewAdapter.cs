/*
 * Maps a busy indicator onto a system notification: setting IsRunning true shows the sync
 * notification and false hides it, while reading it always returns false.
 */
using MvvmCross;
using BrineVio.Core.Adapters;
using BrineVio.Droid.Helpers;

namespace BrineVio.Droid.Adapters
{
    [Preserve(AllMembers = true)]
    public sealed class ActivityIndicatorViewAdapter : IActivityIndicatorViewAdapter
    {
        public bool IsRunning
        {
            get => false;
            set
            {
                if (value) NotificationsHelper.ShowAzureSyncNotification();
                else NotificationsHelper.HideAzureSyncNotification();
            }
        }
    }
}
