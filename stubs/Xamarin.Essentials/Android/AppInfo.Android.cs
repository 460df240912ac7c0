// Stand-in for Xamarin.Essentials (its Android build, not usable here): the app's name and version, as the
// package manager gives them from the app's manifest.
using Android.App;
using Android.Content.PM;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        static PackageInfo Info => Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, PackageInfoFlags.MetaData);

        public static string Name => Info.ApplicationInfo.LoadLabel(Application.Context.PackageManager);

        public static string VersionString => Info.VersionName;
    }
}
