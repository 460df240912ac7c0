// Stand-in for Xamarin.Essentials (not usable here): permissions of the stand-in device (see Permissions).
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;

namespace Xamarin.Essentials.Implementation
{
    public class PermissionsImplementation : IPermissions
    {
        public Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : Permissions.BasePermission, new() =>
            Permissions.CheckStatusAsync<TPermission>();

        public Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : Permissions.BasePermission, new() =>
            Permissions.RequestAsync<TPermission>();
    }
}
