/*
 * Lists the channels served, as channel markers.
 */
using System.Collections.Generic;
using TelreRex.Enterprise.Domain.Shared.Markers;

namespace TelreRex.Client.SDK;

public interface IServerChannelGeoRegions
{
    IEnumerable<ChannelMarker> ServedChannels { get; }
}
