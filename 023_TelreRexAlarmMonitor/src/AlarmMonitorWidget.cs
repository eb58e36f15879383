using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.AlarmMonitor
{
    /// <summary>
    /// Виджет монитора тревог: хранит выбранный профиль
    /// </summary>
    [DataContract(Namespace = "", Name = "AlarmMonitorWidget")]
    public class AlarmMonitorWidget : Widget
    {
        private WidgetDescriptor _descriptor = new AlarmMonitorWidgetDescriptor();

        [DataMember(Name = "SelectedProfileID")]
        private string _selectedProfileID;

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context) => _descriptor = new AlarmMonitorWidgetDescriptor();

        public string SelectedProfileID
        {
            get => _selectedProfileID;
            set => SetProperty(ref _selectedProfileID, value);
        }

        public override WidgetDescriptor Descriptor => _descriptor;
    }
}
