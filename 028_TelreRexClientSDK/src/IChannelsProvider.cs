using System.Collections.ObjectModel;

namespace TelreRex.Client.SDK;

public interface IChannelsProvider
{
    ReadOnlyObservableCollection<IServerChannel> AllChannels { get; }
    ReadOnlyObservableCollection<IServerChannel> EnabledChannels { get; }
    /// <summary>
    /// Both lookups return null when no channel matches the marker.
    /// </summary>
    IServerChannel? FindAnyChannel(Marker marker);
    IServerChannel? FindEnabledChannel(Marker marker);
}
