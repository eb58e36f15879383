namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on no respirator detected.
/// </summary>
public class NoRespiratorDetectedEventTrigger : AutomationTrigger
{
}
