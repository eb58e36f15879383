namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on min area violated.
/// </summary>
public class MinAreaViolatedEventTrigger : AutomationTrigger
{
}
