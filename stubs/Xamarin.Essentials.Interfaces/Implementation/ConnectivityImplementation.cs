// Stand-in for Xamarin.Essentials (not usable here): network access read from this machine's interfaces.
using System.Linq;
using System.Net.NetworkInformation;
using Xamarin.Essentials.Interfaces;

namespace Xamarin.Essentials.Implementation
{
    public class ConnectivityImplementation : IConnectivity
    {
        /// <summary>
        /// Internet when an interface other than loopback is up and has a gateway; Local when one is up
        /// without a gateway, or when only loopback is up (the stand-in servers run on this machine);
        /// None when nothing is up.
        /// </summary>
        public NetworkAccess NetworkAccess
        {
            get
            {
                var interfaces = NetworkInterface.GetAllNetworkInterfaces();
                var up = interfaces
                    .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.OperationalStatus == OperationalStatus.Up)
                    .ToList();
                if (up.Any(n => n.GetIPProperties().GatewayAddresses.Count > 0))
                    return NetworkAccess.Internet;
                if (up.Count > 0)
                    return NetworkAccess.Local;
                // Linux reports loopback as Unknown rather than Up.
                if (interfaces.Any(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback && n.OperationalStatus != OperationalStatus.Down))
                    return NetworkAccess.Local;
                return NetworkAccess.None;
            }
        }
    }
}
