/*
 * Reports a connection when the source exists and its access is anything but None; a null source
 * counts as offline.
 */
namespace BrineVio.Core.Helpers
{
    using Xamarin.Essentials;
    using Xamarin.Essentials.Interfaces;

    public static class ConnectivityExtensions
    {
        public static bool IsConnected(this IConnectivity self) =>
            !(self is null) && self.NetworkAccess != NetworkAccess.None;
    }
}
