/*
 * Title data for a channel's heat map. The abstract base carries the channel name, the time-of-day
 * range and the days-of-week filter, all set once in the constructor. Each subclass adds the date
 * span shown. The full-range variant holds the whole DateRange. The selected-range variant holds
 * the left and right timestamps of a chosen interval.
 */
using System;
using TelreRex.UICommon;

namespace TelreRex.Reports.HeatMaps.ViewModels;

internal abstract class HeatMapChannelReportTitleViewModel
{
    public string ChannelName { get; }
    public TimeRange TimeOfDayRange { get; }
    public DaysOfWeek DaysOfWeek { get; }
  
    protected HeatMapChannelReportTitleViewModel(string channelName, TimeRange timeOfDayRange, DaysOfWeek daysOfWeek)
    {
        this.ChannelName = channelName ?? throw new ArgumentNullException(nameof(channelName));
        this.TimeOfDayRange = timeOfDayRange ?? throw new ArgumentNullException(nameof(timeOfDayRange));
        // DaysOfWeek is stored as given, unlike the name and time range, which must be non-null.
        this.DaysOfWeek = daysOfWeek;
    }
}

internal class HeatMapChannelReportTitleFullRangeViewModel : HeatMapChannelReportTitleViewModel
{
    public DateRange FullRange { get; }

    public HeatMapChannelReportTitleFullRangeViewModel(string channelName, TimeRange timeOfDayRange, DaysOfWeek daysOfWeek, DateRange fullRange) : base(channelName, timeOfDayRange, daysOfWeek)
    {
        this.FullRange = fullRange ?? throw new ArgumentNullException(nameof(fullRange));
    }
}

internal class HeatMapChannelReportTitleSelectedRangeViewModel : HeatMapChannelReportTitleViewModel
{
    public DateTime LeftIntervalTimeStamp { get; }
    public DateTime RightIntervalTimeStamp { get; }

    public HeatMapChannelReportTitleSelectedRangeViewModel(string channelName, TimeRange timeOfDayRange, DaysOfWeek daysOfWeek, DateTime leftIntervalTimeStamp, DateTime rightIntervalTimeStamp) : base(channelName, timeOfDayRange, daysOfWeek)
    {
        // The two timestamps are stored as given; nothing checks that the left one precedes the
        // right.
        this.LeftIntervalTimeStamp = leftIntervalTimeStamp;
        this.RightIntervalTimeStamp = rightIntervalTimeStamp;
    }
}
