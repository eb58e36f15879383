using System.Collections.ObjectModel;
using TelreRex.Client.SDK;

namespace TelreRex.Client;

/// <summary>
/// The servers the user added and which of them are switched on, kept in the user's profile
/// (ServersListStorage).
/// </summary>
public interface IServersStatesService : IDisposable
{
    ReadOnlyObservableCollection<ServerSavedState> ServersStates { get; }

    void Add(ServerSavedState server);

    bool Remove(Marker marker);

    /// <summary>
    /// Switches the server on, adding it when it is not there.
    /// </summary>
    void Activate(Marker marker);

    void Inactivate(Marker marker);

    void Save();
}
