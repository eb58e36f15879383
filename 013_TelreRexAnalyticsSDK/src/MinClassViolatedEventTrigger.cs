namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on min class violated.
/// </summary>
public class MinClassViolatedEventTrigger : AutomationTrigger
{
}
