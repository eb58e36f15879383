namespace TelreRex.UICommon;

/// <summary>
/// Days of the week as flags, bit for bit those of the analytics server (Sunday is bit 0), so the
/// two convert by a cast.
/// </summary>
[Flags]
public enum DaysOfWeek : byte
{
    None = 0,
    Sunday = 1,
    Monday = 2,
    Tuesday = 4,
    Wednesday = 8,
    Thursday = 16,
    Friday = 32,
    Saturday = 64,
    All = 255
}
