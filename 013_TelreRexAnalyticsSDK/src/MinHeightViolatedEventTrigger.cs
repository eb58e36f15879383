namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on min height violated.
/// </summary>
public class MinHeightViolatedEventTrigger : AutomationTrigger
{
}
