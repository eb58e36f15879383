/*
 * Carries a channel number, a from/to date-time range and an interval, and does not check their
 * order or size.
 */
using System;

namespace TelreRex.Analytics.SDK.Types
{
    public class CounterReportRequest
    {
        public int ChannelID { get; set; }
        public DateTime DateTimeFrom { get; set; }
        public DateTime DateTimeTo { get; set; }
        public TimeSpan Interval { get; set; }
    }
}
