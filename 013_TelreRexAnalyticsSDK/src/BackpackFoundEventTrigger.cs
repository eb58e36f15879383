namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on backpack found.
/// </summary>
public class BackpackFoundEventTrigger : AutomationTrigger
{
}
