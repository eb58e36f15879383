namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on pose detected.
/// </summary>
public class PoseDetectedEventTrigger : AutomationTrigger
{
}
