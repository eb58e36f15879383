namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on human in danger.
/// </summary>
public class HumanInDangerTrigger : AutomationTrigger
{
}
