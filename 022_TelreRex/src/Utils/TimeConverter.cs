namespace TelreRex.Utils;

/// <summary>
/// The servers count time in seconds (time index) and dates in days (day index) since 1970-01-01.
/// </summary>
internal static class TimeConverter
{
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static DateTime TimeIndexToTime(uint timeIndex) => Epoch.AddSeconds(timeIndex);

    public static int TimeToTimeIndex(DateTime time) => (int)(time - Epoch).TotalSeconds;

    public static DateTime DayIndexToDate(uint dayIndex) => Epoch.AddDays(dayIndex);

    public static uint DateToDayIndex(DateTime date) => (uint)(date.Date - Epoch).TotalDays;

    public static TimeSpan Scale(TimeSpan value, double factor) => TimeSpan.FromTicks((long)(value.Ticks * factor));
}
