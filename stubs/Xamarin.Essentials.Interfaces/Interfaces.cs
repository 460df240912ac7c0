// Stand-in for Xamarin.Essentials.Interfaces (not served here): the interfaces the code takes. Only the
// members the code uses.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials.Interfaces
{
    public interface IPreferences
    {
        string Get(string key, string defaultValue);
        bool Get(string key, bool defaultValue);
        int Get(string key, int defaultValue);

        void Set(string key, string value);
        void Set(string key, bool value);
        void Set(string key, int value);
    }

    public interface IConnectivity
    {
        NetworkAccess NetworkAccess { get; }
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : Permissions.BasePermission, new();
        Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : Permissions.BasePermission, new();
    }

    public interface IMediaPicker
    {
        bool IsCaptureSupported { get; }
        Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null);
        Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null);
    }

    public interface IDeviceInfo
    {
        string Model { get; }
        string Manufacturer { get; }
        string VersionString { get; }
        DevicePlatform Platform { get; }
    }

    public interface IAppInfo
    {
        string Name { get; }
        string VersionString { get; }
    }
}
