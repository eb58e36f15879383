/*
 * Extension and helper methods over CalendarDateRange: a day-level containment test, the gaps
 * between a set of ranges, and the grouping of loose days into contiguous runs. The two
 * enumerating methods are lazy iterators, so their input is read only when the result is
 * enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace TelreRex.UICommon.Helpers;

public static class CalendarDateRangeHelper
{
    public static bool ContainsInDays(this CalendarDateRange interval, DateTime dateToCheck)
    {
        // The start is truncated to midnight and the end passes through DateEnd, and both bounds
        // are then compared inclusively.
        var start = interval.Start.Date;
        var end = interval.End.DateEnd();
        return dateToCheck >= start && dateToCheck <= end;
    }

    public static IEnumerable<CalendarDateRange> InvertIntervals(IReadOnlyList<CalendarDateRange>? rawIntervals)
    {
        // No ranges leaves nothing excluded, so the single gap is the whole representable span.
        if (rawIntervals is null || rawIntervals.Count <= 0)
        {
            yield return new CalendarDateRange(DateTime.MinValue, DateTime.MaxValue);
            yield break;
        }

        var intervals = rawIntervals
            .Distinct()
            .OrderBy(x => x.Start)
            .ToList();

        var first = intervals.First();

        if (first.Start != DateTime.MinValue)
        {
            // For ranges 5–8 and 10–12 this yields MinValue–5, then 8–10, then 12–MaxValue, with
            // each gap sharing its endpoints with its neighbours.
            yield return new CalendarDateRange(DateTime.MinValue, first.Start);
        }

        for (var i = 0; i < intervals.Count - 1; i++)
        {
            var current = intervals[i];
            var next = intervals[i + 1];

            yield return new CalendarDateRange(current.End, next.Start);
        }

        var last = intervals.Last();

        if (last.End != DateTime.MaxValue)
        {
            yield return new CalendarDateRange(last.End, DateTime.MaxValue);
        }
    }

    public static IEnumerable<CalendarDateRange> DaysToIntervals(IReadOnlyList<DateTime>? rawDays)
    {
        if (rawDays is not null)
        {
            // A null list also yields nothing, because the whole body is skipped.
            if (rawDays.Count == 0) yield break;

            // Times of day are dropped first, so two timestamps on one date count as a single day.
            var days = rawDays
                .Select(x => x.Date)
                .Distinct()
                .OrderBy(x => x)
                .ToList();

            var previousDay = days.First();
            var runStart = days.First();

            foreach (var day in days)
            {
                // A gap of more than one day ends the current run. For days 1, 2, 3 and 7 this
                // yields 1–3, then 7–7.
                if (day - previousDay > TimeSpan.FromDays(1))
                {
                    yield return new CalendarDateRange(runStart, previousDay);
                    runStart = day;
                }
                previousDay = day;
            }
            var end = days.Last();
            // Closes the run that is still open after the loop.
            yield return new CalendarDateRange(runStart, end);
        }
    }
}
