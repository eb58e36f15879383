namespace TelreRex.UICommon;

public static class DateTimeExtensions
{
    /// <summary>
    /// The last moment (tick) of the value's day, in the value's Kind.
    /// </summary>
    public static DateTime DateEnd(this DateTime dateTime) => dateTime.Date.AddDays(1).AddTicks(-1);

    /// <summary>
    /// False, with the value itself as the result, when the difference falls outside DateTime's range.
    /// </summary>
    public static bool TrySubtract(this DateTime dateTime, TimeSpan value, out DateTime result) =>
        TryMove(dateTime, (Int128)dateTime.Ticks - value.Ticks, out result);

    /// <summary>
    /// False, with the value itself as the result, when the sum falls outside DateTime's range.
    /// </summary>
    public static bool TryAdd(this DateTime dateTime, TimeSpan value, out DateTime result) =>
        TryMove(dateTime, (Int128)dateTime.Ticks + value.Ticks, out result);

    private static bool TryMove(DateTime dateTime, Int128 ticks, out DateTime result)
    {
        var fits = ticks >= DateTime.MinValue.Ticks && ticks <= DateTime.MaxValue.Ticks;
        result = fits ? new DateTime((long)ticks, dateTime.Kind) : dateTime;
        return fits;
    }

    public static bool IsDateTimeMinValue(this DateTime dateTime) => dateTime == DateTime.MinValue;

    public static bool IsDateTimeMaxValue(this DateTime dateTime) => dateTime == DateTime.MaxValue;
}
