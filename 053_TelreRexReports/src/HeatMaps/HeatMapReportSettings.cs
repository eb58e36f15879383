using System.Runtime.Serialization;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.Reports.HeatMaps
{
    /// <summary>
    /// The heat-map report's choices as kept in the "HeatMapReport" settings section. Missing values
    /// read back as: no channels, a 300 wide device list, today, the whole day, every weekday.
    /// </summary>
    [DataContract(Namespace = "")]
    public sealed class HeatMapReportSettings
    {
        [DataMember(Name = "Channels")]
        public Marker[] Channels { get; set; }

        [DataMember(Name = "DeviceListWidth")]
        public double DeviceListWidth { get; set; }

        [DataMember(Name = "StartDate")]
        public DateTime StartDate { get; set; }

        [DataMember(Name = "EndDate")]
        public DateTime EndDate { get; set; }

        [DataMember(Name = "StartTime")]
        public TimeSpan StartTime { get; set; }

        [DataMember(Name = "EndTime")]
        public TimeSpan EndTime { get; set; }

        [DataMember(Name = "SelectedDaysOfWeek")]
        public DaysOfWeek SelectedDaysOfWeek { get; set; }

        public HeatMapReportSettings()
        {
            Initialize();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext streamingContext)
        {
            Initialize();
        }

        private void Initialize()
        {
            Channels ??= Array.Empty<Marker>();
            if (double.IsNaN(DeviceListWidth) || DeviceListWidth <= 0)
                DeviceListWidth = 300d;
            if (StartDate == default)
                StartDate = DateTime.Today;
            if (EndDate == default)
                EndDate = StartDate;
            if (EndTime == default)
                EndTime = TimeRange.AllDay.End;
            if (SelectedDaysOfWeek == default)
                SelectedDaysOfWeek = DaysOfWeek.All;
        }
    }
}
