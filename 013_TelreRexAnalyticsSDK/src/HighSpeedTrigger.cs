namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on high speed.
/// </summary>
public class HighSpeedTrigger : AutomationTrigger
{
}
