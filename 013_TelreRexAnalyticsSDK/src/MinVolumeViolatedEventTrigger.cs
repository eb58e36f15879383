namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on min volume violated.
/// </summary>
public class MinVolumeViolatedEventTrigger : AutomationTrigger
{
}
