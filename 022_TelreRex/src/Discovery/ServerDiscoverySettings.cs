/*
 * Options for one discovery run: one send per target, a five-second listening window and an
 * optional per-server callback.
 */
using System;
using JetBrains.Annotations;

namespace TelreRex.Discovery;

[PublicAPI]
public class ServerDiscoverySettings
{
    public int RetryCount { get; set; }
    public TimeSpan DiscoverTime { get; set; }
    public Action<DiscoveredServer> OnServerDiscovered { get; set; }

    public ServerDiscoverySettings() {
        RetryCount = 1;
        DiscoverTime = TimeSpan.FromSeconds(5);
    }
}
