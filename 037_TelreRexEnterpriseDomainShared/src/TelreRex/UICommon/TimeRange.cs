namespace TelreRex.UICommon;

/// <summary>
/// A range of the time of day. Ranges with the same bounds are equal, so setting an equal range
/// again changes nothing.
/// </summary>
public class TimeRange : ICloneable, IEquatable<TimeRange>
{
    /// <summary>
    /// The whole day, 00:00:00 to 23:59:59; a new instance each time, since ranges are edited in place.
    /// </summary>
    public static TimeRange AllDay => new TimeRange(TimeSpan.Zero, new TimeSpan(23, 59, 59));

    public TimeSpan Start { get; set; }

    public TimeSpan End { get; set; }

    public TimeRange(TimeSpan start, TimeSpan end)
    {
        Start = start;
        End = end;
    }

    public object Clone() => new TimeRange(Start, End);

    public bool Equals(TimeRange? other) => other is not null && Start == other.Start && End == other.End;

    public override bool Equals(object? obj) => Equals(obj as TimeRange);

    public override int GetHashCode() => HashCode.Combine(Start, End);
}
