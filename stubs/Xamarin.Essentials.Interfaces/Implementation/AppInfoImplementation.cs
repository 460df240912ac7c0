// Stand-in for Xamarin.Essentials (not usable here): the app's name and version, read from the entry assembly
// of the process that runs it.
using System;
using System.Reflection;
using Xamarin.Essentials.Interfaces;

namespace Xamarin.Essentials.Implementation
{
    public class AppInfoImplementation : IAppInfo
    {
        static Assembly Entry => Assembly.GetEntryAssembly() ?? typeof(AppInfoImplementation).Assembly;

        public string PackageName => Entry.GetName().Name;

        public string Name => Entry.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? PackageName;

        public Version Version => Entry.GetName().Version ?? new Version(0, 0, 0, 0);

        /// <summary>Major.minor.build, as a version name.</summary>
        public string VersionString => Version.ToString(3);

        /// <summary>The revision, as a build number.</summary>
        public string BuildString => Math.Max(Version.Revision, 0).ToString();
    }
}
