using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.VideoPanel
{
    /// <summary>
    /// Шаг показа по таймеру: какая панель, сколько секунд и по какому расписанию
    /// </summary>
    [DataContract(Namespace = "")]
    public class VideoPanelAutoShowSettings : NotifyObject
    {
        [DataMember(Name = "VideoPanelID")]
        private string _videoPanelID = string.Empty;

        [DataMember(Name = "ShowSeconds")]
        private int _showSeconds = 10;

        [DataMember(Name = "ScheduleID")]
        private string _scheduleID = Guid.Empty.ToString("N");

        public string VideoPanelID
        {
            get => _videoPanelID;
            set => SetProperty(ref _videoPanelID, value);
        }

        public int ShowSeconds
        {
            get => _showSeconds;
            set => SetProperty(ref _showSeconds, value);
        }

        public string ScheduleID
        {
            get => _scheduleID;
            set => SetProperty(ref _scheduleID, value);
        }

        public VideoPanelAutoShowSettings Clone() => new()
        {
            VideoPanelID = VideoPanelID,
            ShowSeconds = ShowSeconds,
            ScheduleID = ScheduleID
        };
    }
}
