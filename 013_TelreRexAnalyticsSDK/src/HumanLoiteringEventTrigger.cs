namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on human loitering.
/// </summary>
public class HumanLoiteringEventTrigger : AutomationTrigger
{
}
