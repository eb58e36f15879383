namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on gesture reaction.
/// </summary>
public class GestureReactionEventTrigger : AutomationTrigger
{
}
