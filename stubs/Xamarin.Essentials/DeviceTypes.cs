// Stand-in for Xamarin.Essentials (not usable here): the values IDeviceInfo hands out.
namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform
    {
        readonly string _name;

        DevicePlatform(string name) => _name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public override string ToString() => _name ?? "Unknown";
    }
}
