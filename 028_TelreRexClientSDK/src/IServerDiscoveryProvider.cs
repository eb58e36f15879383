/*
 * Combines several server discoveries under a settable timeout, passing found servers to the
 * handler given to FindServersAsync.
 */
namespace TelreRex.Client.SDK;


public interface IServerDiscoveryProvider {
    IReadOnlyList<IServerDiscovery> Discoveries { get; }
    TimeSpan DiscoveryTimeout { get; set; }
    Task FindServersAsync(EventHandler<DiscoveredServer> onServerDiscovered, CancellationToken cancellationToken);
}
