using System.Collections.ObjectModel;
using TelreRex.Client.SDK;
using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.Client.Services;

/// <summary>
/// The servers of the session: each made once by the plug-ins' factories and found again by its
/// marker (or a channel's marker), by its unique marker or by its id (the server's Uuid).
/// </summary>
public sealed class ServerProvider : IServerProvider
{
    private readonly ObservableCollection<IServer> _servers = new();

    public ServerProvider(IServerFactoryProvider serverFactoryProvider)
    {
        ServerFactoryProvider = serverFactoryProvider ?? throw new ArgumentNullException(nameof(serverFactoryProvider));
        Servers = new ReadOnlyObservableCollection<IServer>(_servers);
    }

    private IServerFactoryProvider ServerFactoryProvider { get; }

    public ReadOnlyObservableCollection<IServer> Servers { get; }

    public IServer FindServer(Marker marker)
    {
        return _servers.FirstOrDefault(s => Marker.IsSameServer(s.Marker, marker) || Marker.IsSameServer(s.UniqueMarker, marker));
    }

    public IServer TryFindServer(IServerId serverId)
    {
        var id = serverId.ToString();

        return _servers.FirstOrDefault(s => string.Equals(s.Uuid, id, StringComparison.OrdinalIgnoreCase));
    }

    public async Task<IServer?>? TryAddServerAsync(Marker marker, IServerReporter reporter, CancellationToken cancellationToken)
    {
        var existing = FindServer(marker);
        if (existing != null)
        {
            return existing;
        }

        var creation = ServerFactoryProvider.TryCreateServerAsync(marker, reporter, cancellationToken);
        if (creation == null)
        {
            return null;
        }

        var server = await creation.ConfigureAwait(true);
        if (server != null)
        {
            _servers.Add(server);
        }

        return server;
    }

    public IServer? RemoveServer(Marker server)
    {
        var found = FindServer(server);
        if (found != null)
        {
            _servers.Remove(found);
        }

        return found;
    }
}
