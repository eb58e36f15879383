namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on max volume violated.
/// </summary>
public class MaxVolumeViolatedEventTrigger : AutomationTrigger
{
}
