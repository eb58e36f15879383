using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.VideoPanel.VideoPanelEvents
{
    /// <summary>
    /// Событие видеоустройства. Аналитическое событие
    /// </summary>
    [DataContract(Namespace = "")]
    internal abstract class VideoPanelAnalyticsEventType<TAnalyticsEventType> : VideoPanelDeviceEventType<TAnalyticsEventType>
        where TAnalyticsEventType : AnalyticsEvent
    {
    }
}
