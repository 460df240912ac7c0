/*
 * Feature checks on the running Android API level, read from Build.VERSION.SdkInt on every access.
 */
using Android.OS;
using MvvmCross;

namespace BrineVio.Droid.Helpers
{
    [Preserve(AllMembers = true)]
    public static class ApiHelper
    {
        /// <summary>
        /// True on API 17 (JellyBeanMr1) and later.
        /// </summary>
        public static bool HasCompoundDrawablesRelativeWithIntrinsicBounds => Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1;

        // https://developer.android.com/about/versions/oreo/background
        // https://developer.android.com/reference/android/app/NotificationChannel
        public static bool HasNotificationChannels => Build.VERSION.SdkInt >= BuildVersionCodes.O;

        public static bool HasAudioManagerGetProperty => Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1;

        /// <summary>
        /// API 26 (O) and later.
        /// </summary>
        public static bool HasAutofillFramework => Build.VERSION.SdkInt >= BuildVersionCodes.O;

        /// <summary>
        /// API 30 (R) and later.
        /// </summary>
        public static bool HasWindowMetricsApi => Build.VERSION.SdkInt >= BuildVersionCodes.R;

        /// <summary>
        /// API 31 (S) and later.
        /// </summary>
        public static bool HasSystemSplashScreen => Build.VERSION.SdkInt >= BuildVersionCodes.S;
    }
}
