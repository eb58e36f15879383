namespace TelreRex.UICommon;

public static class DateTimeExtensions
{
    /// <summary>
    /// The last moment (tick) of the value's day, in the value's Kind.
    /// </summary>
    public static DateTime DateEnd(this DateTime dateTime) => dateTime.Date.AddDays(1).AddTicks(-1);
}
