namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on gun found.
/// </summary>
public class GunFoundEventTrigger : AutomationTrigger
{
}
