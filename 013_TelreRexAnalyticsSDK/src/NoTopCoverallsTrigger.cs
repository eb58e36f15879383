namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on no top coveralls.
/// </summary>
public class NoTopCoverallsTrigger : AutomationTrigger
{
}
