using System.Runtime.Serialization;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.Controls;
using TelreRex.Client.SDK;

namespace TelreRex.AlarmMonitor.AlarmEvents
{
    /// <summary>
    /// Событие - изображение лица
    /// </summary>
     [DataContract(Namespace = "")]
    internal class AlarmMonitorFaceDetectedEventType : AlarmMonitorAnalyticsEventType<FaceDetectedEvent>
    {
    }
}
