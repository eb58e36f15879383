using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// Finds the channel group managers of the connected analytics servers (ChannelGroupsService).
/// </summary>
public interface IChannelGroupsService
{
    IChannelsGroups TryGetManager(Marker serverMarker);

    IEnumerable<IChannelsGroups> GetAllActiveManagers();

    IEnumerable<IChannelsGroups> GetActiveManagers(IEnumerable<IServerChannel> channels);
}
