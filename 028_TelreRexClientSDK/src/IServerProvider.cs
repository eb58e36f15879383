/*
 * Holds an observable read-only server list, finds servers by marker or server id, adds a server
 * by marker with a reporter, and removes one.
 */
using System.Collections.ObjectModel;
using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.Client.SDK;

public interface IServerProvider {
    ReadOnlyObservableCollection<IServer> Servers { get; }
    IServer FindServer(Marker marker);
    IServer TryFindServer(IServerId serverId);
    Task<IServer?>? TryAddServerAsync(Marker marker, IServerReporter reporter, CancellationToken cancellationToken);
    IServer? RemoveServer(Marker server);
}
