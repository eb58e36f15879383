/*
 * DateRange pairs a start and end date checked by RangeThrowHelper. DateRangeEx turns the
 * archive-ranges model into a DateRange array, reading each bound as seconds since the Unix epoch.
 */
using TelreRex.UnifiedVideoApiClient.Exceptions;
using System.Text.Json.Serialization;

namespace TelreRex.UnifiedVideoApiClient.Types;

// CameraStatus stands in CameraStatus.cs.

public struct DateRange
{
    public DateRange(DateTime startDate, DateTime endDate)
    {
        // The check runs before either property is set, but default(DateRange) and the setters
        // skip it.
        RangeThrowHelper.Throw(startDate, endDate);
        StartDate = startDate;
        EndDate = endDate;
    }

    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
}

internal static class DateRangeEx 
{
    internal static DateRange[] FromJsonModel(this ArchiveRanges archiveRanges) =>
     [.. archiveRanges.Ranges.Select(interval => new DateRange(interval.From.FromUnixTime(), interval.To.FromUnixTime()))];

    /// <summary>
    /// Returns UTC, so for example 86400 becomes 1970-01-02 00:00 UTC.
    /// </summary>
    private static DateTime FromUnixTime(this int unixTime) =>
        DateTime.UnixEpoch.AddSeconds(unixTime);
} 
