namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on max class violated.
/// </summary>
public class MaxClassViolatedEventTrigger : AutomationTrigger
{
}
