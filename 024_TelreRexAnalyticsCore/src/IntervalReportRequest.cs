/*
 * Describes an interval report: a date range, a daily time-of-day window, the weekdays to include
 * and an optional channel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace TelreRex.Analytics.Core;

public class IntervalReportRequest
{
    public DateTime FromTime { get; set; }

    public DateTime ToTime { get; set; }

    public TimeSpan FromTimeOfDay { get; set; }

    public TimeSpan ToTimeOfDay { get; set; }

    public IReadOnlyList<DayOfWeek> Days { get; set; }

    public ChannelMarker? Channel {get;set;}
}
