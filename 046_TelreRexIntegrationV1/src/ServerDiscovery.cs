/*
 * Finds video servers and raises ServerDiscovered once for each one. When an
 * IEnterpriseClientService is registered, it supplies the list. Otherwise TelreRexServerDiscovery
 * probes the network for the given time, and each reported server is converted into the SDK's
 * DiscoveredServer.
 */
using TelreRex.Discovery;
using System;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;
using DiscoveredServer = TelreRex.Client.SDK.DiscoveredServer;

namespace TelreRex.IntegrationV1
{
    public class ServerDiscovery : IServerDiscovery
    {
        private readonly IServiceProvider _serviceProvider;

        public event EventHandler<DiscoveredServer>? ServerDiscovered;

        public ServerDiscovery(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        /// <inheritdoc />
        public async Task DiscoverAsync(TimeSpan discoveryTime, CancellationToken cancellationToken)
        {
            if (_serviceProvider.TryGetService<IEnterpriseClientService>(out var enterpriseService))
            {
                var discoveredServers = await enterpriseService.GetVideoServersListAsync(cancellationToken);
                foreach (var server in discoveredServers)
                {
                    ServerDiscovered?.Invoke(this, server);
                }

                // Returning here means network discovery never runs when the enterprise service
                // exists, so the two sources never mix.
                return;
            }

            // The discovery object is disposed once DiscoverAsync finishes or throws.
            using (var serverDiscovery = new TelreRexServerDiscovery())
            {
                var settings = new ServerDiscoverySettings
                {
                    DiscoverTime = discoveryTime,
                    OnServerDiscovered = OnServerDiscovered,
                    RetryCount = 1
                };
                await serverDiscovery.DiscoverAsync(settings, cancellationToken)
                    .ConfigureAwait(false);
            }
        }

        private void OnServerDiscovered(TelreRex.Discovery.DiscoveredServer discoveredServer)
        {
            var ipAddress = discoveredServer.Host;
            var port = discoveredServer.Port;
            var inn = discoveredServer.INN;

            // The connection marker uses the telrerex scheme with host and port. The unique marker
            // uses the nvid scheme with the INN, which also becomes Uuid, and a null Title gives
            // an empty name.
            var deviceInfoItem = new DiscoveredServer
            {
                Marker = Marker.ForServer("telrerex", ipAddress, port),
                UniqueMarker = Marker.ForServer("nvid", inn),
                Uuid = inn,
                Name = discoveredServer.Title ?? string.Empty
            };

            ServerDiscovered?.Invoke(this, deviceInfoItem);
        }
    }
}
