namespace TelreRex.Client.SDK;

public static class DateTimeEx
{
    /// <summary>
    /// The same clock time with no kind: the analytics server reads the times of a request as they
    /// are written.
    /// </summary>
    public static DateTime AsUnspecified(this DateTime value) => DateTime.SpecifyKind(value, DateTimeKind.Unspecified);

    public static DateTime? AsUnspecified(this DateTime? value) => value?.AsUnspecified();
}
