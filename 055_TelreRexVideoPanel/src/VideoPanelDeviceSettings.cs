using System.Runtime.Serialization;
using TelreRex.Client.SDK;
using TelreRex.VideoPanel.VideoPanelEvents;

namespace TelreRex.VideoPanel
{
    /// <summary>
    /// Правило профиля: событие какого типа от какого источника показывает какую панель и по какому
    /// расписанию
    /// </summary>
    [DataContract(Namespace = "")]
    public abstract class VideoPanelDeviceSettings : NotifyObject
    {
        [DataMember(Name = "EventType")]
        private IVideoPanelDeviceEventType _eventType;

        [DataMember(Name = "SourceMarker")]
        private Marker _sourceMarker;

        [DataMember(Name = "SourceName")]
        private string _sourceName;

        [DataMember(Name = "VideoPanelID")]
        private string _videoPanelID = string.Empty;

        [DataMember(Name = "ScheduleID")]
        private string _scheduleID = Guid.Empty.ToString("N");

        protected VideoPanelDeviceSettings()
        {
            _eventType = CreateDefaultEventType();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            _eventType ??= CreateDefaultEventType();
            _videoPanelID ??= string.Empty;
            _scheduleID ??= Guid.Empty.ToString("N");
        }

        public IVideoPanelDeviceEventType EventType
        {
            get => _eventType;
            set => SetProperty(ref _eventType, value);
        }

        public Marker SourceMarker
        {
            get => _sourceMarker;
            set => SetProperty(ref _sourceMarker, value);
        }

        public string SourceName
        {
            get => _sourceName;
            set => SetProperty(ref _sourceName, value);
        }

        public string VideoPanelID
        {
            get => _videoPanelID;
            set => SetProperty(ref _videoPanelID, value);
        }

        public string ScheduleID
        {
            get => _scheduleID;
            set => SetProperty(ref _scheduleID, value);
        }

        public abstract IReadOnlyList<IVideoPanelDeviceEventType> GetAvailableEventTypes();

        protected abstract IVideoPanelDeviceEventType CreateDefaultEventType();

        public abstract VideoPanelDeviceSettings Clone();
    }
}
