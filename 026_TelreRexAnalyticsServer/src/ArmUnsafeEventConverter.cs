/*
 * Maps an arm-unsafe analytics event onto its client counterpart, carrying the two markers and the
 * class confidence as an integer.
 */
using Marker = TelreRex.Client.SDK.Marker;
using CommonAnalyticsEvent = TelreRex.Analytics.SDK.ArmUnsafeEvent;
using ClientAnalyticsEvent = TelreRex.Client.SDK.ArmUnsafeEvent;


namespace TelreRex.AnalyticsServer;


internal class ArmUnsafeEventConverter
    : EventConverter<CommonAnalyticsEvent, ClientAnalyticsEvent>
{
    public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.ArmUnsafeEvent;
    public override EventFilterType FilterType { get; } = EventFilterType.Both;


    public override ClientAnalyticsEvent Convert(Marker source, Marker originalSource,
        CommonAnalyticsEvent ev)
    {
        // GetValueOrDefault turns a missing class confidence into 0 before the int cast, so the
        // client sees 0 both when the value is absent and when it was zero.
        return new ClientAnalyticsEvent(source, originalSource)
        {
            ClassConfidence = (int)ev.ClassConfidence.GetValueOrDefault(),
        };
    }
}
