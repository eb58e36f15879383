using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Client.SDK;

/// <summary>
/// Channel groups and geo regions from the server.
/// </summary>
public interface IChannelsGroups
{
    Task<List<IChannelsGroup>> GetChannelsGroupsAsync(CancellationToken cancellationToken);
    Task<List<IChannelGeoRegions>> GetChannelsGeoRegionsAsync(CancellationToken cancellationToken);
}
