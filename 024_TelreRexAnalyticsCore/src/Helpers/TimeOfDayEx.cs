namespace TelreRex.Analytics.Core.Helpers;

public static class TimeOfDayEx
{
    /// <summary>
    /// A time of day on a video server's clock as the time of day on this server's clock, where the
    /// video server's clock is offset ahead of this one: 09:00 with an offset of +1 h is 08:00 here.
    /// </summary>
    public static TimeSpan ConvertToSVATime(this TimeSpan videoServerTime, TimeSpan offset)
    {
        var day = TimeSpan.FromDays(1);
        return TimeSpan.FromTicks(((videoServerTime - offset).Ticks % day.Ticks + day.Ticks) % day.Ticks);
    }
}
