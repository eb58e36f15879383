using System.Runtime.Serialization;
using TelreRex.Client.SDK.Events;

namespace TelreRex.VideoPanel.VideoPanelEvents
{
    /// <summary>
    /// Событие видеоустройства. Действия с выводами
    /// </summary>
    [DataContract(Namespace = "")]
    internal abstract class VideoPanelPinEventType<TEventType> : VideoPanelDeviceEventType<TEventType>
        where TEventType : PinEvent
    {
    }
}
