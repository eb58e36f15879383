using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Client.SDK;

/// <summary>
/// Channel groups from the analytics server, which the client asks for by id.
/// </summary>
public interface IChannelsGroups
{
    Task<ChannelGroupsResponse> GetGroupsAsync(GetChannelGroupRequest request, CancellationToken cancellationToken);
}
