namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on no cap detected.
/// </summary>
public class NoCapDetectedEventTrigger : AutomationTrigger
{
}
