/*
 * Data-contract alarm event type for MaxVolumeViolatedEvent, adding no members to the generic
 * base.
 */
namespace TelreRex.AlarmMonitor.AlarmEvents
{
    using TelreRex.Client.SDK;
    using System.Runtime.Serialization;

    [DataContract(Namespace = "")]
    class AlarmMonitorMaxVolumeViolatedEventType : AlarmMonitorAnalyticsEventType<MaxVolumeViolatedEvent>
    {

    }
}
