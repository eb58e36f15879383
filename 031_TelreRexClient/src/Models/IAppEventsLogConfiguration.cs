using System.Collections.ObjectModel;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// Per-server flags saying which system events go to the events log (AppEventsLogConfiguration).
/// </summary>
public interface IAppEventsLogConfiguration : IDisposable
{
    event EventHandler<FilterChangedEventArgs>? FilterChanged;

    ReadOnlyObservableCollection<ServerNotifications> ObservableServers { get; }

    void AddNotifications(Marker marker, SystemEventsFlags configuration);

    void RemoveNotifications(Marker marker, SystemEventsFlags configuration);

    bool Contains(Marker serverMarker);

    /// <summary>
    /// True when the server has the single flag given.
    /// </summary>
    bool ContainsFlag(Marker serverMarker, SystemEventsFlags flag);

    SystemEventsFlags GetFlags(Marker serverMarker);
}
