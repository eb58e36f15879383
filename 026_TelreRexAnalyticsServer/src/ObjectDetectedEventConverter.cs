/*
 * Maps an object-detected analytics event to the client object-appeared event, reported under the
 * ObjectAppeared type.
 */
using Marker = TelreRex.Client.SDK.Marker;
using CommonAnalyticsEvent = TelreRex.Analytics.SDK.ObjectDetectedEvent;
using ClientAnalyticsEvent = TelreRex.Client.SDK.ObjectAppearedEvent;

namespace TelreRex.AnalyticsServer;


internal class ObjectDetectedEventConverter
    : EventConverter<CommonAnalyticsEvent, ClientAnalyticsEvent>
{
    public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.ObjectAppeared;
    public override EventFilterType FilterType { get; } = EventFilterType.Both;


    public override ClientAnalyticsEvent Convert(Marker source, Marker originalSource,
        CommonAnalyticsEvent ev)
    {
        // Confidence is assigned as it stands, with no default substitution or int cast, unlike
        // the class and item confidences handled by the other converters.
        return new ClientAnalyticsEvent(source, originalSource)
        {
            Confidence = ev.Confidence,
        };
    }
}
