/*
 * Pairs an analytics event of type TEvent with a channel marker, both settable.
 */
namespace TelreRex.Analytics.Core;

public interface IStoredEvent<TEvent> 
    where TEvent : AnalyticsEvent
{
    ChannelMarker Channel { get; set; }

    TEvent Event { get; set; }
}
