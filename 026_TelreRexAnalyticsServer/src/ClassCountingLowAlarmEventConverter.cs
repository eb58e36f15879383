/*
 * Turns an analytics-side ClassCountingLowAlarmEvent into the client-side event of the same name.
 * It builds the client event on the supplied source and original-source markers, then copies
 * Value, ConditionValue, TrackingTime, NotifyEvents and ConditionId across unchanged.
 */
using AnalyticsSDK = TelreRex.Analytics.SDK;
using ClientSDK = TelreRex.Client.SDK;

namespace TelreRex.AnalyticsServer;

// server -> client
internal class ClassCountingLowAlarmEventConverter : EventConverter<AnalyticsSDK.ClassCountingLowAlarmEvent, ClientSDK.ClassCountingLowAlarmEvent> {
    public override AnalyticsSDK.EventType EventType { get; } = AnalyticsSDK.EventType.ClassCountingLowAlarmEvent;
    /// <summary>
    /// Never assigned, so this returns the zero value of EventFilterType, unlike converters that
    /// set Scene or Both.
    /// </summary>
    public override EventFilterType FilterType { get; }

    public override ClientSDK.ClassCountingLowAlarmEvent Convert(ClientSDK.Marker source, ClientSDK.Marker originalSource, AnalyticsSDK.ClassCountingLowAlarmEvent ev) {
        return new ClientSDK.ClassCountingLowAlarmEvent(source, originalSource) {
            Value = ev.Value,
            ConditionValue = ev.ConditionValue,
            TrackingTime = ev.TrackingTime,
            NotifyEvents = ev.NotifyEvents,
            ConditionId = ev.ConditionId
        };
    }
}
