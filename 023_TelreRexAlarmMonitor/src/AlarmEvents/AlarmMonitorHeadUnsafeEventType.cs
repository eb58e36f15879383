using System.Runtime.Serialization;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.Controls;
using TelreRex.Client.SDK;

namespace TelreRex.AlarmMonitor.AlarmEvents
{
    /// <summary>
    /// Указывает, что движение не безопасно
    /// </summary>
     [DataContract(Namespace = "")]
    internal class AlarmMonitorHeadUnsafeEventType : AlarmMonitorAnalyticsEventType<HeadUnsafeEvent>
    {
    }
}
