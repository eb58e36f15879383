/*
 * Fixed set of report grouping intervals, one hour and one day, each paired with display text for
 * selection lists.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Reports.Visitors.ViewModels
{
    public class ReportInterval
    {
        public static IReadOnlyList<ReportInterval> All { get; } = new[]
        {
            new ReportInterval(TimeSpan.FromHours(1), "1 час"),
            new ReportInterval(TimeSpan.FromDays(1), "1 день"),
        };

        public ReportInterval(TimeSpan interval, string description)
        {
            Interval = interval;
            // A null description throws; the interval itself is not checked.
            Description = description ?? throw new ArgumentNullException(nameof(description));
        }

        public string Description { get; }
        public TimeSpan Interval { get; }
    }
}
