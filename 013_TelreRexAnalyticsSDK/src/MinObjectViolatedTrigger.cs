namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on min object violated.
/// </summary>
public class MinObjectViolatedTrigger : AutomationTrigger
{
}
