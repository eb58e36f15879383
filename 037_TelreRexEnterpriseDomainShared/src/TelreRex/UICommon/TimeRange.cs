namespace TelreRex.UICommon;

/// <summary>
/// A span of the day, from Start to End (times of day).
/// </summary>
public record TimeRange(TimeSpan Start, TimeSpan End)
{
    public TimeSpan Start { get; set; } = Start;

    public TimeSpan End { get; set; } = End;

    /// <summary>
    /// The whole day, 00:00:00 to 23:59:59, a new instance each time.
    /// </summary>
    public static TimeRange AllDay => new(TimeSpan.Zero, new TimeSpan(23, 59, 59));
}
