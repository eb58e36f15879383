using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.VideoPanel.Profile
{
    /// <summary>
    /// Профиль виджета видеопанелей (ключ — ID виджета): правила показа по событиям и шаги показа
    /// по таймеру
    /// </summary>
    [DataContract(Namespace = "")]
    [Enterprise]
    public class VideoPanelProfile : NotifyObject
    {
        [DataMember(Name = "ProfileID")]
        private string _profileID;

        [DataMember(Name = "Channels")]
        private ObservableCollection<VideoPanelDeviceSettings> _channels = new();

        [DataMember(Name = "Times")]
        private ObservableCollection<VideoPanelAutoShowSettings> _times = new();

        public VideoPanelProfile(string profileID)
        {
            _profileID = profileID ?? throw new ArgumentNullException(nameof(profileID));
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            _channels ??= new ObservableCollection<VideoPanelDeviceSettings>();
            _times ??= new ObservableCollection<VideoPanelAutoShowSettings>();
        }

        public string ProfileID => _profileID;

        public ObservableCollection<VideoPanelDeviceSettings> Channels => _channels;

        public ObservableCollection<VideoPanelAutoShowSettings> Times => _times;
    }
}
