/*
 * Creates an event source for a channel from its ID and its configuration.
 */
using TelreRex.Analytics.Core.Configuration;

namespace TelreRex.Analytics.Core.Services;

public interface IDominationEventsSourceFactory
{
    IDominationEventsSource Create(Int32 channelId, Channel channel);
}
