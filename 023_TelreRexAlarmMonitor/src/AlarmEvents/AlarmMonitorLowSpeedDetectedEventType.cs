using System.Runtime.Serialization;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.AlarmMonitor.AlarmEvents
{
    [DataContract(Namespace = "")]
    internal class AlarmMonitorLowSpeedDetectedEventType : AlarmMonitorAnalyticsEventType<LowSpeedDetectedEvent>
    {
    }
}
