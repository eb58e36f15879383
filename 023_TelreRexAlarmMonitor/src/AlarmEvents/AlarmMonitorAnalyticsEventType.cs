using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.AlarmMonitor.AlarmEvents
{
    /// <summary>
    /// Тип аналитического события монитора тревог
    /// </summary>
    [DataContract(Namespace = "")]
    internal abstract class AlarmMonitorAnalyticsEventType<TAnalyticsEventType> : AlarmMonitorDeviceEventType<TAnalyticsEventType>
        where TAnalyticsEventType : AnalyticsEvent
    {
    }

    /// <summary>
    /// The rules' shared members, imported by the rules that match a recognized text; they use none yet.
    /// </summary>
    internal static class AlarmMonitorAnalyticsEventType
    {
    }
}
