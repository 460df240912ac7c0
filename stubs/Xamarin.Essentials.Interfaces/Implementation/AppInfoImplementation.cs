// Stand-in for Xamarin.Essentials (not usable here): the app's name and version, from the app's manifest
// (Xamarin.Essentials.AppInfo).
using Xamarin.Essentials.Interfaces;

namespace Xamarin.Essentials.Implementation
{
    public class AppInfoImplementation : IAppInfo
    {
        public string Name => AppInfo.Name;

        public string VersionString => AppInfo.VersionString;
    }
}
