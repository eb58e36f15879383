namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on stick found.
/// </summary>
public class StickFoundEventTrigger : AutomationTrigger
{
}
