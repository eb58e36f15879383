namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on max object violated.
/// </summary>
public class MaxObjectViolatedTrigger : AutomationTrigger
{
}
