using System.Collections.ObjectModel;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// The servers that are enabled and connected (ConnectedServersProvider).
/// </summary>
public interface IConnectedServersProvider
{
    ReadOnlyObservableCollection<IServer> EnabledServers { get; }

    IServer FindEnabledServer(Marker marker);
}
