/*
 * Runs a timed network discovery of servers and raises ServerDiscovered once per distinct host and
 * port found in a run. DiscoverAsync resets the seen list, then passes OnServerDiscovered as the
 * callback to TelreRexServerDiscovery. The callback filters out repeated answers under a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.Discovery;

namespace TelreRex.Configurator.SDK.Services
{
    // ReSharper disable once UnusedType.Global
    public class VideoServersDiscovery
    {
        private readonly object _alreadyDiscoveredSyncRoot = new();
        private readonly List<ServerHostInfo> _alreadyDiscovered = new();

        public event Action<DiscoveredServer>? ServerDiscovered;

        public async Task DiscoverAsync(TimeSpan discoveryTime, CancellationToken cancellationToken)
        {
            lock (_alreadyDiscoveredSyncRoot)
            {
                // Clearing at the start of each run means a server found in an earlier run is
                // reported again.
                _alreadyDiscovered.Clear();
            }
            using var serverDiscovery = new TelreRexServerDiscovery();
            
            // The discovery library receives one retry and uses discoveryTime as the listening
            // period.
            var settings = new ServerDiscoverySettings
                           {
                               DiscoverTime = discoveryTime, 
                               OnServerDiscovered = OnServerDiscovered,
                               RetryCount = 1
                           };

            await serverDiscovery.DiscoverAsync(settings, cancellationToken).ConfigureAwait(false);
        }

        private void OnServerDiscovered(DiscoveredServer discoveredServer)
        {
            string host = discoveredServer.Host;
            ushort port = discoveredServer.Port;
            var hostInfo = new ServerHostInfo(host, port);
            lock (_alreadyDiscoveredSyncRoot)
            {
                // The check and the add happen under one lock, so two concurrent callbacks for the
                // same host and port cannot both pass.
                if (_alreadyDiscovered.Any(item => item.Host == host && item.Port == port))
                {
                    return;
                }

                _alreadyDiscovered.Add(hostInfo);
            }
            // Raised outside the lock so a slow handler cannot hold up other callbacks.
            ServerDiscovered?.Invoke(discoveredServer);
        }
    }
}
