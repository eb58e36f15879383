namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on no gloves detected.
/// </summary>
public class NoGlovesDetectedEventTrigger : AutomationTrigger
{
}
