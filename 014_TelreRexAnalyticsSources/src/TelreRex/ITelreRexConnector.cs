/*
 * Contract for connecting asynchronously to a video source URI with given preferences, cancellable
 * by token.
 */
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.TelreRex;

internal interface ITelreRexConnector
{
    Task ConnectAsync(VideoSourceUri uri, VideoSourcePreferences preferences, CancellationToken cancellationToken);
}
