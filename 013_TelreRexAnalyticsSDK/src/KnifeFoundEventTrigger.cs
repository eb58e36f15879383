namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on knife found.
/// </summary>
public class KnifeFoundEventTrigger : AutomationTrigger
{
}
