/*
 * Data-contract alarm event type for HumanAppearedEvent, adding no members to the generic base.
 */
namespace TelreRex.AlarmMonitor.AlarmEvents
{
    using TelreRex.Client.SDK;
    using System.Runtime.Serialization;

    [DataContract(Namespace = "")]
    class AlarmMonitorHumanAppearedEventType : AlarmMonitorAnalyticsEventType<HumanAppearedEvent>
    {

    }
}
