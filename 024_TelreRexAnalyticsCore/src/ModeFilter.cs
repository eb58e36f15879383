namespace TelreRex.Analytics.Core;

//
// Type of events that could occur in area
//
public enum ModeFilter
{
    /// <summary>
    /// Implicit values run from 0 to 3, so reordering changes the stored numbers.
    /// </summary>
    ModeEnterOnce, ModeEnterInterval, ModeLeave, ModeRaw
}
