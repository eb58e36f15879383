namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on zone active.
/// </summary>
public class ZoneActiveTrigger : AutomationTrigger
{
    /// <summary>
    /// Index of the zone, from zero.
    /// </summary>
    public int ZoneID { get; set; }
}
