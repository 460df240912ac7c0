// Stand-in for Xamarin.Essentials (not usable here): the values IDeviceInfo hands out.
namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform
    {
        readonly string _name;

        DevicePlatform(string name) => _name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform Unknown { get; } = new DevicePlatform("Unknown");

        public override string ToString() => _name ?? "Unknown";
    }

    public readonly struct DeviceIdiom
    {
        readonly string _name;

        DeviceIdiom(string name) => _name = name;

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");
        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");

        public override string ToString() => _name ?? "Unknown";
    }

    public enum DeviceType
    {
        Unknown,
        Physical,
        Virtual
    }
}
