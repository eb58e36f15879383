namespace TelreRex.UICommon;

public static class DaysOfWeekExtensions
{
    public static bool HasDay(this DaysOfWeek daysOfWeek, DayOfWeek day)
        => ((int)daysOfWeek & (1 << (int)day)) != 0;
}
