namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on spray found.
/// </summary>
public class SprayFoundEventTrigger : AutomationTrigger
{
}
