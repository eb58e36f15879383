/*
 * Turns an analytics-side ClassCountingHighAlarmEvent into the client-side event of the same name.
 * It builds the client event on the supplied source and original-source markers, then copies
 * Value, ConditionValue, TrackingTime, NotifyEvents and ConditionId across unchanged.
 */
using AnalyticsSDK = TelreRex.Analytics.SDK;
using ClientSDK = TelreRex.Client.SDK;

namespace TelreRex.AnalyticsServer;

// server -> client
internal class ClassCountingHighAlarmEventConverter : EventConverter<AnalyticsSDK.ClassCountingHighAlarmEvent, ClientSDK.ClassCountingHighAlarmEvent> {
    public override AnalyticsSDK.EventType EventType { get; } = AnalyticsSDK.EventType.ClassCountingHighAlarmEvent;
    /// <summary>
    /// Never assigned, so this returns the zero value of EventFilterType, unlike converters that
    /// set Scene or Both.
    /// </summary>
    public override EventFilterType FilterType { get; }

    public override ClientSDK.ClassCountingHighAlarmEvent Convert(ClientSDK.Marker source, ClientSDK.Marker originalSource, AnalyticsSDK.ClassCountingHighAlarmEvent ev) {
        return new ClientSDK.ClassCountingHighAlarmEvent(source, originalSource) {
            Value = ev.Value,
            ConditionValue = ev.ConditionValue,
            TrackingTime = ev.TrackingTime,
            NotifyEvents = ev.NotifyEvents,
            ConditionId = ev.ConditionId
        };
    }
}
