namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on zone inactive.
/// </summary>
public class ZoneInactiveTrigger : AutomationTrigger
{
    /// <summary>
    /// Index of the zone, from zero.
    /// </summary>
    public int ZoneID { get; set; }
}
