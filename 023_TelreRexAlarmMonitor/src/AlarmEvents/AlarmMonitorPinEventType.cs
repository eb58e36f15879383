using System.Runtime.Serialization;
using TelreRex.Client.Controls;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.AlarmMonitor.AlarmEvents
{
    /// <summary>
    /// Тип событие пин-кода
    /// </summary>
    /// <typeparam name="TEventType">Тип события пин-кода</typeparam>
    [DataContract(Namespace = "")]
    internal abstract class AlarmMonitorPinEventType<TEventType> : AlarmMonitorDeviceEventType<TEventType> where TEventType : PinEvent
    {

    }
}
