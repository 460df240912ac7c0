/*
 * Asks for platform permissions and reduces the outcome to granted or not. The single-permission
 * method checks the status first and shows a request only when the permission is not yet granted.
 * Any exception is logged when a logger is given and is reported as not granted. The
 * two-permission method asks for the second permission only after the first is granted. The camera
 * method picks which permissions to ask for from the OS type and version.
 */
namespace BrineVio.Core.Helpers
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Logging;
    using BrineVio.Core.Adapters;
    using BrineVio.Core.Models.Device;
    using Xamarin.Essentials;
    using Xamarin.Essentials.Interfaces;

    public static class PermissionsExtensions
    {
        public static async Task<bool> RequestPermissionAsync<TPermission>(this IPermissions self, ILogger logger = null)
            where TPermission : Permissions.BasePermission, new()
        {
            try
            {
                // Checking first avoids prompting for a permission that is already granted.
                var status = await self.CheckStatusAsync<TPermission>();
                if (status != PermissionStatus.Granted)
                    status = await self.RequestAsync<TPermission>();

                return status == PermissionStatus.Granted;
            }
            catch (Exception exception)
            {
                // The logger is optional; without one, the failure leaves no trace except the
                // false result.
                logger?.LogError(exception, "Cannot get {0} permission", typeof(TPermission));
                return false;
            }
        }

        public static async Task<bool> RequestPermissionsAsync<TPermissionA, TPermissionB>(this IPermissions self, ILogger logger = null)
            where TPermissionA : Permissions.BasePermission, new()
            where TPermissionB : Permissions.BasePermission, new()
        {
            try
            {
                // Short-circuits: if the first permission is refused, the second is never
                // requested and false is returned.
                var status = await RequestPermissionAsync<TPermissionA>(self, logger);
                if (status)
                    status = await RequestPermissionAsync<TPermissionB>(self, logger);

                return status;
            }
            catch (Exception exception)
            {
                logger?.LogError(exception, "Cannot get {0} permission", string.Join(", ", typeof(TPermissionA).ToString(), typeof(TPermissionB)));
                return false;
            }
        }

        public static async Task<bool> RequestCameraPermissionAsync(
            this IPermissions self,
            IDeviceInfoAdapter deviceInfo,
            ILogger logger = null)
        {
            var osInfo = deviceInfo.OSInfo;
            switch (osInfo.Type)
            {
                case OSType.iOS:
                    return await RequestPermissionAsync<Permissions.Camera>(self, logger);
                // This guarded case must stay above the plain Android case, or every Android
                // device would take the two-permission path. Android at version 29.0 or later gets
                // only the camera request.
                case OSType.Android when osInfo.Version >= new Version(29, 0):
                    return await RequestPermissionAsync<Permissions.Camera>(self, logger);
                case OSType.Android:
                    // Older Android versions, for example 28.0, also need StorageWrite, which is
                    // requested after the camera.
                    return await RequestPermissionsAsync<Permissions.Camera, Permissions.StorageWrite>(self, logger);
                // Unknown and every other OS type report false without asking.
                case OSType.Unknown:
                    return false;
                default:
                    return false;
            }
        }
    }
}
