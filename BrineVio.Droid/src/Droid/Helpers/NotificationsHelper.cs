/*
 * Manages the single notification shown during Azure sync. On API 26 and later, a notification
 * posted to a channel that does not exist is not shown, so Init must run before
 * ShowAzureSyncNotification. Show and Hide share the fixed id 1: repeated Show calls replace one
 * notification, and Hide removes it. Every member reaches Android through Xamarin.Essentials'
 * current activity, so an activity must be current when they run.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using AndroidX.Core.App;
using MvvmCross;
using BrineVio.Core.Localization;
using Color = Android.Graphics.Color;

namespace BrineVio.Droid.Helpers
{
    [Preserve(AllMembers = true)]
    public static class NotificationsHelper
    {
        /// <summary>
        /// The same id registers the channel in Init and routes the notification in
        /// CreateAzureSyncNotification, so the two must match.
        /// </summary>
        private const string AzureSyncChannelId = "azure_sync";
        private const int AzureSyncNotificationId = 1;

        // https://developer.android.com/about/versions/oreo/background#channels
        private static NotificationImportance AzureSyncChannelImportance => NotificationImportance.Min;

        private static Activity Activity => Xamarin.Essentials.Platform.CurrentActivity;

        private static NotificationManager NotificationManager => global::Android.App.NotificationManager.FromContext(Activity);

        internal static void Init()
        {
            // Channels exist only from API 26. On older versions NotificationCompat ignores the
            // channel id.
            if (!ApiHelper.HasNotificationChannels)
                return;

            var azureSyncChannel = new NotificationChannel(AzureSyncChannelId, new Java.Lang.String(AppStrings.NotificationChannelAzureSync), AzureSyncChannelImportance)
            {
                Description = AppStrings.NotificationChannelDescriptionAzureSync, LightColor = new Color(28, 136, 201)
            };
            // Turns off lights, vibration and the launcher badge for this channel.
            azureSyncChannel.EnableLights(false);
            azureSyncChannel.EnableVibration(false);
            azureSyncChannel.SetShowBadge(false);
            NotificationManager.CreateNotificationChannel(azureSyncChannel);
        }

        private static Android.App.Notification CreateAzureSyncNotification()
        {
            // SetAutoCancel makes a tap on the notification remove it.
            var builder = new NotificationCompat.Builder(Activity, AzureSyncChannelId)
                .SetSmallIcon(Resource.Drawable.cloud)
                .SetLargeIcon(BitmapFactory.DecodeResource(Activity.Resources, Resource.Mipmap.icon))
                .SetContentTitle(AppStrings.NotificationAzureSyncTitle)
                .SetContentText(AppStrings.NotificationAzureSyncText)
                .SetAutoCancel(true);

            return builder.Build();
        }

        internal static void ShowAzureSyncNotification() => NotificationManager.Notify(AzureSyncNotificationId, CreateAzureSyncNotification());

        internal static void HideAzureSyncNotification() => NotificationManager.Cancel(AzureSyncNotificationId);
    }
}
