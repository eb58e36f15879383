/*
 * Reports whether a channel takes its events from an external source: true only when settings
 * exist and their source type is not None.
 */
using TelreRex.Analytics.Core.Configuration;

namespace TelreRex.Analytics.Core.Helpers;

public static class ChannelExtension
{
    public static bool IsExternalSourceChannel(this Channel channel)
    {
        return channel.ExternalSourceSettings != null && channel.ExternalSourceSettings.SourceType != EventSourceType.None;
    }
}
