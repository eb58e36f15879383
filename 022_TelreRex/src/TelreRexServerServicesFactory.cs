using System.Net;
using TelreRex.Services;

namespace TelreRex
{
    /// <summary>
    /// Services factory methods which work with <see cref="TelreRexServer"/>
    /// </summary>
    public static class TelreRexServerServicesFactory
    {
        /// <summary>
        /// Create service which scan IP range for free (not busy) IP addresses
        /// </summary>
        /// <param name="server">Server</param>
        /// <returns><see cref="IFreeIpAddressesScanner"/></returns>
        public static IFreeIpAddressesScanner CreateFreeIpAddressesScanner(this TelreRexServer server)
        {
            // Each call makes a new scanner tied to this server.
            return new FreeIpAddressesScanner(server);
        }

        /// <summary>
        /// Create service which checks new configuration of network interfaces for used IP addresses.
        /// </summary>
        /// <param name="server">Server</param>
        /// <returns><see cref="ICamerasNetworkInterfacesChecker"/></returns>
        public static ICamerasNetworkInterfacesChecker CreateCamerasNetworkInterfacesChecker(this TelreRexServer server)
        {
            return new CamerasNetworkInterfacesChecker(server);
        }

        /// <summary>
        /// Service for Change Camera IP
        /// </summary>
        /// <param name="server">TelreRex server</param>
        /// <param name="onvifCamerasDiscoveryService">onvif cameras discovery service</param>
        /// <param name="credential">credential</param>
        public static IChangeCameraIpService CreateChangeCameraIpService(
            this TelreRexServer server,
            IOnvifCamerasDiscoveryService? onvifCamerasDiscoveryService = null,
            NetworkCredential? credential = null)
        {
            // A null discovery service or credential is passed through unchanged to the service.
            return new ChangeCameraIpService(server, onvifCamerasDiscoveryService, credential);
        }

        /// <summary>
        /// Create cameras discovery service
        /// </summary>
        /// <param name="server">TelreRex server</param>
        public static IOnvifCamerasDiscoveryService CreateOnvifCamerasDiscoveryService(this TelreRexServer server)
        {
            return new OnvifCamerasDiscoveryService(server);
        }
    }
}
