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

        [DataMember(Name = "DeviceListWidth")]
        private double _deviceListWidth = 300;

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            _descriptor = new AlarmMonitorWidgetDescriptor();
            // A widget saved without the width gets the 300 of a new one.
            if (double.IsNaN(_deviceListWidth) || Math.Abs(_deviceListWidth) < double.Epsilon)
                _deviceListWidth = 300;
        }

        public string SelectedProfileID
        {
            get => _selectedProfileID;
            set => SetProperty(ref _selectedProfileID, value);
        }

        /// <summary>
        /// Ширина списка профилей в редакторе
        /// </summary>
        public double DeviceListWidth
        {
            get => _deviceListWidth;
            set => SetProperty(ref _deviceListWidth, value);
        }

        public override WidgetDescriptor Descriptor => _descriptor;
    }
}
