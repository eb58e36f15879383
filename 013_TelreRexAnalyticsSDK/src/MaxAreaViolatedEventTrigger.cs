namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on max area violated.
/// </summary>
public class MaxAreaViolatedEventTrigger : AutomationTrigger
{
}
