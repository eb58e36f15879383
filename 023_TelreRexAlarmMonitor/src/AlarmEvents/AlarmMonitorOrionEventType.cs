using System.Runtime.Serialization;
using TelreRex.Client.Controls;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.AlarmMonitor.AlarmEvents
{
    /// <summary>
    /// Тип событие Орион
    /// </summary>
    /// <typeparam name="TEventType">Тип события Орион</typeparam>
    [DataContract(Namespace = "")]
    internal abstract class AlarmMonitorOrionEventType<TEventType> : AlarmMonitorDeviceEventType<TEventType> where TEventType : OrionEvent
    {

    }
}
