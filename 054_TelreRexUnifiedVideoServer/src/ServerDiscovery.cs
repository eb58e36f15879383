/*
 * Meets the SDK discovery contract without searching: DiscoverAsync returns an already completed
 * task, and ServerDiscovered is never raised by this class.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.UnifiedVideoServer
{
    public class ServerDiscovery : Client.SDK.IServerDiscovery
    {
        #region Implementation of IServerDiscovery

        public event EventHandler<Client.SDK.DiscoveredServer> ServerDiscovered;

        public Task DiscoverAsync(TimeSpan discoveryTime, CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        #endregion
    }
}
