using TelreRex.Client.SDK;

namespace TelreRex.Client.Services;

/// <summary>
/// Searches the network with every plug-in's discovery at once; each server found is handed to the
/// caller's handler as it comes.
/// </summary>
public sealed class ServerDiscoveryProvider : IServerDiscoveryProvider
{
    public ServerDiscoveryProvider(IReadOnlyList<IServerDiscovery> discoveries)
    {
        Discoveries = discoveries;
    }

    public IReadOnlyList<IServerDiscovery> Discoveries { get; }

    public TimeSpan DiscoveryTimeout { get; set; } = TimeSpan.FromSeconds(5);

    public async Task FindServersAsync(EventHandler<DiscoveredServer> onServerDiscovered, CancellationToken cancellationToken)
    {
        foreach (var discovery in Discoveries)
        {
            discovery.ServerDiscovered += onServerDiscovered;
        }

        try
        {
            await Task.WhenAll(Discoveries.Select(d => d.DiscoverAsync(DiscoveryTimeout, cancellationToken))).ConfigureAwait(true);
        }
        finally
        {
            foreach (var discovery in Discoveries)
            {
                discovery.ServerDiscovered -= onServerDiscovered;
            }
        }
    }
}
