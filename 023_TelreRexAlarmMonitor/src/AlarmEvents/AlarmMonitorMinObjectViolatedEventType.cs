/*
 * Data-contract alarm event type for MinObjectViolatedEvent, adding no members to the generic
 * base.
 */
namespace TelreRex.AlarmMonitor.AlarmEvents
{
    using TelreRex.Client.SDK;
    using System.Runtime.Serialization;

    [DataContract(Namespace = "")]
    class AlarmMonitorMinObjectViolatedEventType : AlarmMonitorAnalyticsEventType<MinObjectViolatedEvent>
    {

    }
}
