namespace TelreRex.UICommon;

/// <summary>
/// Days of the week as flags, bit n for DayOfWeek n (Sunday first), the layout of the analytics
/// server's DaysOfWeek, so the two convert by a cast.
/// </summary>
[Flags]
public enum DaysOfWeek : byte
{
    None      = 0,
    Sunday    = 1 << 0,
    Monday    = 1 << 1,
    Tuesday   = 1 << 2,
    Wednesday = 1 << 3,
    Thursday  = 1 << 4,
    Friday    = 1 << 5,
    Saturday  = 1 << 6,
    /// <summary>
    /// The seven days.
    /// </summary>
    Anyday    = Sunday | Monday | Tuesday | Wednesday | Thursday | Friday | Saturday,
    /// <summary>
    /// Every bit, as the server's All.
    /// </summary>
    All       = 0xFF
}
