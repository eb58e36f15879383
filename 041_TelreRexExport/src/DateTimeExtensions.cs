/*
 * Extension methods that round a DateTime down to a multiple of a tick resolution and keep its
 * Kind; the TimeSpan and seconds overloads pass their tick counts to the long version.
 */
using System;

namespace TelreRex.Export;

public static class DateTimeExtensions
{
    public static DateTime Truncate(this DateTime dateTime, long resolution)
    {
        if (resolution == 0)
            return dateTime;
        if (dateTime == DateTime.MinValue || dateTime == DateTime.MaxValue)
            return dateTime;
        // Removing the remainder rounds down: 12,345,678,901 ticks at one-second resolution
        // (10,000,000) leaves 12,340,000,000.
        return new DateTime(dateTime.Ticks - (dateTime.Ticks % resolution), dateTime.Kind);
    }

    public static DateTime Truncate(this DateTime dateTime, TimeSpan timeSpan) => dateTime.Truncate(timeSpan.Ticks);

    public static DateTime RoundToSeconds(this DateTime value) => value.Truncate(TimeSpan.TicksPerSecond);
}
