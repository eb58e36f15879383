using System.Runtime.Serialization;
using TelreRex.VideoPanel.VideoPanelEvents;

namespace TelreRex.VideoPanel.Profile
{
    /// <summary>
    /// Новое правило без источника: ни одного типа события, пока источник не выбран
    /// </summary>
    [DataContract(Namespace = "")]
    public class VideoPanelEmptySettings : VideoPanelDeviceSettings
    {
        public override IReadOnlyList<IVideoPanelDeviceEventType> GetAvailableEventTypes() => [];

        protected override IVideoPanelDeviceEventType CreateDefaultEventType() => null;

        public override VideoPanelDeviceSettings Clone() => new VideoPanelEmptySettings
        {
            SourceMarker = SourceMarker,
            VideoPanelID = VideoPanelID,
            ScheduleID = ScheduleID
        };
    }
}
