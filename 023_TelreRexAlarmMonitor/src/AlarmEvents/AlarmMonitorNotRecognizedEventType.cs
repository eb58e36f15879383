using System.Runtime.Serialization;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.Controls;
using TelreRex.Client.SDK;
using TelreRex.Client.Localization;

namespace TelreRex.AlarmMonitor.AlarmEvents
{
    /// <summary>
    /// Событие - не идентифицировано лицо
    /// </summary>
     [DataContract(Namespace = "")]
    internal class AlarmMonitorNotRecognizedEventType : AlarmMonitorAnalyticsEventType<FaceNotIdentifiedEvent>
    {
    }
}
