using System.Runtime.Serialization;
using TelreRex.Client.SDK.Events;

namespace TelreRex.VideoPanel.VideoPanelEvents
{
    /// <summary>
    /// Событие видеоустройства. Действия тревожной кнопки
    /// </summary>
    [DataContract(Namespace = "")]
    internal abstract class VideoPanelOrionEventType<TEventType> : VideoPanelDeviceEventType<TEventType>
        where TEventType : OrionEvent
    {
    }
}
