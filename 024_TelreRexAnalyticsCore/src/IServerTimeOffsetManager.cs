/*
 * Declares an async lookup of the server time offset for a channel marker.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core;

public interface IServerTimeOffsetManager
{
    Task<TimeSpan> GetOffsetAsync(ChannelMarker marker, CancellationToken cancellationToken);
}
