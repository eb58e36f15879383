namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on low speed.
/// </summary>
public class LowSpeedTrigger : AutomationTrigger
{
}
