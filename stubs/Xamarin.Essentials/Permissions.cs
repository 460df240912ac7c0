// Stand-in for Xamarin.Essentials (not usable here): the permissions the code asks for. The stand-in device
// grants each one when it is requested, and remembers it for the rest of the run.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static partial class Permissions
    {
        static readonly HashSet<Type> _granted = new HashSet<Type>();

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().RequestAsync();

        public abstract class BasePermission
        {
            /// <summary>Granted once requested; Unknown before, as on a device that has not asked yet.</summary>
            public virtual Task<PermissionStatus> CheckStatusAsync()
            {
                lock (_granted)
                    return Task.FromResult(_granted.Contains(GetType()) ? PermissionStatus.Granted : PermissionStatus.Unknown);
            }

            public virtual Task<PermissionStatus> RequestAsync()
            {
                lock (_granted)
                    _granted.Add(GetType());
                return Task.FromResult(PermissionStatus.Granted);
            }
        }

        public class Camera : BasePermission
        {
        }

        public class Microphone : BasePermission
        {
        }

        public class Photos : BasePermission
        {
        }

        public class StorageRead : BasePermission
        {
        }

        public class StorageWrite : BasePermission
        {
        }
    }
}
