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

        public string Name => Entry.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? Entry.GetName().Name;

        /// <summary>Major.minor.build, as a version name.</summary>
        public string VersionString => (Entry.GetName().Version ?? new Version(0, 0, 0, 0)).ToString(3);
    }
}
