/*
 * Specializes the generic analytics event for video-server channels, tagging it
 * "VideoServerAnalytics" for polymorphic JSON.
 */
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

[JsonDerivedType(typeof(VideoServerAnalyticsEvent), "VideoServerAnalytics")]
public class VideoServerAnalyticsEvent(
    AnalyticsEventId id,
    AnalyticsEventKind eventKind,
    IAnalyticsEventArgs eventArgs,
    VideoServerChannelId channelId)
    : AnalyticsEvent<VideoServerId>(id, eventKind, eventArgs, channelId)
{
    /// <summary>
    /// Hides the base property with the concrete channel type; the cast throws InvalidCastException
    /// if the base holds another channel type.
    /// </summary>
    public new VideoServerChannelId ChannelId => (VideoServerChannelId) base.ChannelId;
}
