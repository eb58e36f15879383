using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// The channel groups of the analytics servers, cached (ChannelGroupsDictionaryService).
/// </summary>
public interface IChannelGroupsDictionaryService
{
    Task<ChannelsGroup> GetChannelGroupsAsync(string channelGroupID, Marker source);
}
