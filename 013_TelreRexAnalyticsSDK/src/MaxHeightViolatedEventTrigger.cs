namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on max height violated.
/// </summary>
public class MaxHeightViolatedEventTrigger : AutomationTrigger
{
}
