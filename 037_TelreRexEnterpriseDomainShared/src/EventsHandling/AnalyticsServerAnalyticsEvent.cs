/*
 * Specializes the generic analytics event for analytics-server channels, tagging it "Analytics"
 * for polymorphic JSON.
 */
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

[JsonDerivedType(typeof(AnalyticsServerAnalyticsEvent), "Analytics")]
public class AnalyticsServerAnalyticsEvent(
    AnalyticsEventId id,
    AnalyticsEventKind eventKind,
    IAnalyticsEventArgs eventArgs,
    AnalyticsServerChannelId channelId)
    : AnalyticsEvent<AnalyticsServerId>(id, eventKind, eventArgs, channelId)
{
    /// <summary>
    /// Hides the base property with the concrete channel type; the cast throws InvalidCastException
    /// if the base holds another channel type.
    /// </summary>
    public new AnalyticsServerChannelId ChannelId => (AnalyticsServerChannelId) base.ChannelId;
}
