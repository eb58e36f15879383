/*
 * Describes one activity measurement for a time span and zone. Its change-notifying properties are
 * set only in the constructor.
 */
namespace TelreRex.Client.SDK.Reports
{
    public class DeviceActivityReportInterval : NotifyObject
    {
        private readonly double _activity;

        private DateTime _startDateTime;

        private DateTime _endDateTime;

        private int _zoneId;

        public DeviceActivityReportInterval(DateTime startDateTime, DateTime endDateTime, double activity, int zoneId)
        {
            Activity = activity;
            StartDateTime = startDateTime;
            EndDateTime = endDateTime;
            ZoneId = zoneId;

            // Computed once from Activity and never updated. Only an activity of exactly 0 counts
            // as no data, and this is the flag that the channel reports' IsEmptyData checks.
            IsNoData = Activity == 0;
        }

        public double Activity
        {
            get => _activity;
            // Activity has an init accessor over a readonly field, and the other properties have
            // private setters, so nothing outside the class changes an interval after it is built.
            private init => SetProperty(ref _activity, value);
        }

        public DateTime StartDateTime
        {
            get => _startDateTime;
            private set => SetProperty(ref _startDateTime, value);
        }

        public DateTime EndDateTime
        {
            get => _endDateTime;
            private set => SetProperty(ref _endDateTime, value);
        }

        public int ZoneId
        {
            get => _zoneId;
            private set => SetProperty(ref _zoneId, value);
        }

        public bool IsNoData { get; }
    }
}
