namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on no boots detected.
/// </summary>
public class NoBootsDetectedEventTrigger : AutomationTrigger
{
}
