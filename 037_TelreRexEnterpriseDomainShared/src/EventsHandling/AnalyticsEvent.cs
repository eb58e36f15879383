namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

/// <summary>
///     An analytics event raised on a channel of a server of kind <typeparamref name="TServerId"/>
/// </summary>
public abstract class AnalyticsEvent<TServerId>(
    AnalyticsEventId id,
    AnalyticsEventKind eventKind,
    IAnalyticsEventArgs eventArgs,
    ChannelId<TServerId> channelId) : IEvent
    where TServerId : IServerId
{
    public AnalyticsEventId Id { get; } = id;

    public AnalyticsEventKind EventKind { get; } = eventKind;

    public IAnalyticsEventArgs EventArgs { get; } = eventArgs;

    public ChannelId<TServerId> ChannelId { get; } = channelId;
}
