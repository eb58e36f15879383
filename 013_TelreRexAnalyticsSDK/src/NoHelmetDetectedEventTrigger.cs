namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on no helmet detected.
/// </summary>
public class NoHelmetDetectedEventTrigger : AutomationTrigger
{
}
