
namespace TelreRex.Client.SDK;

/// <summary>
/// One discovery mechanism; it reports each server it finds through ServerDiscovered.
/// </summary>
public interface IServerDiscovery {
    /// <remarks>
    /// ONLY FOR INTERNAL USE
    /// </remarks>
    event EventHandler<DiscoveredServer> ServerDiscovered;

    /// <summary>
    /// Searches for discoveryTime and raises ServerDiscovered for every hit in the meantime.
    /// </summary>
    Task DiscoverAsync(TimeSpan discoveryTime, CancellationToken cancellationToken);
}
