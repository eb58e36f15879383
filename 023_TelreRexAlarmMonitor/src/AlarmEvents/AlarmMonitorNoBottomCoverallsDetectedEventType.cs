/*
 * Data-contract alarm event type for NoBottomCoverallsEvent, adding no members of its own to the
 * generic base.
 */
namespace TelreRex.AlarmMonitor.AlarmEvents
{
    using TelreRex.Client.SDK;
    using System.Runtime.Serialization;

    [DataContract(Namespace = "")]
    class AlarmMonitorNoBottomCoverallsDetectedEventType : AlarmMonitorAnalyticsEventType<NoBottomCoverallsEvent>
    {

    }
}
