using System;

namespace TelreRex.Play.Video;

/// <summary>
/// Extens TimeSpan functionality.
/// </summary>
public static class TimeSpanEx
{
    /// <summary>
    /// Scales time span by multiplying it to factor.
    /// </summary>
    public static TimeSpan Scale(this TimeSpan span, double factor)
    {
        // Very large factors can exceed the long range, since the product is cast unchecked.
        return new TimeSpan((long)(span.Ticks * factor));
    }
}
