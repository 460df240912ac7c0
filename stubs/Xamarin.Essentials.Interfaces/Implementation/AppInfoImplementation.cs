// Stand-in for Xamarin.Essentials (not usable here): the app's name and version, from the app's manifest
// (Xamarin.Essentials.AppInfo).
using System;
using Xamarin.Essentials.Interfaces;

namespace Xamarin.Essentials.Implementation
{
    public class AppInfoImplementation : IAppInfo
    {
        public string PackageName => AppInfo.PackageName;

        public string Name => AppInfo.Name;

        public Version Version => Version.Parse(VersionString);

        public string VersionString => AppInfo.VersionString;

        public string BuildString => AppInfo.BuildString;
    }
}
