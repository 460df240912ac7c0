/*
 * Reports the app's version name by asking the package manager for this package's info; any
 * failure in that lookup yields an empty string rather than an exception.
 */
using Android.App;
using Android.Content.PM;
using MvvmCross;
using BrineVio.Core.Adapters;

namespace BrineVio.Droid.Adapters
{
    [Preserve(AllMembers = true)]
    public class AppInfoAdapter : IAppInfoAdapter
    {
        public string AppVersion
        {
            get
            {
                try
                {
                    return Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, PackageInfoFlags.MetaData).VersionName;
                }
                catch
                {
                    return string.Empty;
                }
            }
        }
    }
}
