/*
 * Finds analytics servers and reports each one through the `ServerDiscovered` event. When an
 * enterprise client service is registered in the service provider, the list comes from that
 * service and network discovery is not run. Otherwise the analytics SDK discovery client runs and
 * calls `AddDiscoveredServer` for every server it finds. That method builds markers whose schemes
 * match `ServerFactory.Scheme` and `UniqueScheme`.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Analytics.SDK;
using TelreRex.Client.SDK;
using TelreRex.Logging;

namespace TelreRex.AnalyticsServer
{
    public class ServerDiscovery : IServerDiscovery
    {
        private readonly IServiceProvider _serviceProvider;
        public event EventHandler<DiscoveredServer> ServerDiscovered;

        public ServerDiscovery(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public async Task DiscoverAsync(TimeSpan discoveryTime, CancellationToken cancellationToken)
        {
            // The enterprise path returns right after raising the events and never falls back to
            // SDK discovery.
            if (ServiceAssistant.TryGetService(_serviceProvider, out IEnterpriseClientService enterpriseService))
            {
                var servers = await enterpriseService.GetAnalyticsServersListAsync(cancellationToken);
                foreach (var server in servers)
                {
                    ServerDiscovered?.Invoke(this, server);
                }
                return;
            }


            try
            {
                // A new SDK discovery client is created on every call. Results arrive through the
                // callback rather than as a return value.
                var discoveryClient = new Analytics.SDK.ServerDiscovery();
                await discoveryClient.FindAnalyticsServersAsync(AddDiscoveredServer, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds two markers for each found server. One is addressed by host and port under "nva".
        /// The other is addressed by server ID under "nvaid", with port 0.
        /// </summary>
        private void AddDiscoveredServer(DiscoveredServerInfo serverInfo)
        {
            var uri = serverInfo.ServerUri;

            ServerDiscovered?.Invoke(this, new DiscoveredServer
            {
                Marker = Marker.ForServer("nva", uri.Host, uri.Port),
                UniqueMarker = Marker.ForServer("nvaid", serverInfo.ServerID, 0),
                Uuid = serverInfo.ServerID,
                Name = serverInfo.Name
            });
        }
    }
}
