using TelreRex.Client.Parameters;
using System.Runtime.Serialization;
using TelreRex.Client.Models.Devices;
using TelreRex.Client.SDK.Parameters;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.Controls;
using TelreRex.Client.SDK;
using TelreRex.Client.Common.Helpers;
using TelreRex.Client.Common;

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
