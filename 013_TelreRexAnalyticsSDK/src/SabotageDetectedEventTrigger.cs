namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on sabotage detected.
/// </summary>
public class SabotageDetectedEventTrigger : AutomationTrigger
{
}
