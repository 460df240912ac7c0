// Stand-in for Xamarin.Essentials (not usable here): the stand-in device, running on this machine, whose maker
// and model are read from the host.
using System;
using System.IO;
using Xamarin.Essentials.Interfaces;

namespace Xamarin.Essentials.Implementation
{
    public class DeviceInfoImplementation : IDeviceInfo
    {
        static string ReadDmi(string name)
        {
            var path = Path.Combine("/sys/class/dmi/id", name);
            try
            {
                var text = File.Exists(path) ? File.ReadAllText(path).Trim() : null;
                return string.IsNullOrEmpty(text) ? "Unknown" : text;
            }
            catch (Exception)
            {
                return "Unknown";
            }
        }

        public string Model => ReadDmi("product_name");
        public string Manufacturer => ReadDmi("sys_vendor");
        public string VersionString => Environment.OSVersion.Version.ToString();
        public DevicePlatform Platform => DevicePlatform.Android;
    }
}
