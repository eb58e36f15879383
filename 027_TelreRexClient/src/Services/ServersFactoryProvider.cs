using TelreRex.Client.SDK;

namespace TelreRex.Client.Services;

/// <summary>
/// The server factories of all plug-ins: a marker's server is made by the factory whose scheme
/// (or unique scheme) is the marker's server type.
/// </summary>
public sealed class ServersFactoryProvider : IServerFactoryProvider
{
    private readonly IReadOnlyList<IServerFactory> _factories;

    public ServersFactoryProvider(IReadOnlyList<IServerFactory> factories)
    {
        _factories = factories.OrderBy(f => f.SortOrder).ToArray();
        Factories = _factories.Select(f => new ServerFactoryDescription(f)).ToArray();
    }

    public IReadOnlyList<ServerFactoryDescription> Factories { get; }

    public Task<IServer>? TryCreateServerAsync(Marker marker, IServerReporter reporter, CancellationToken cancellationToken)
    {
        var factory = _factories.FirstOrDefault(f => f.Scheme == marker.ServerType || f.UniqueScheme == marker.ServerType);

        return factory?.TryCreateServerAsync(marker, reporter, cancellationToken);
    }
}
