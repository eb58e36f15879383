namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on no bottom coveralls.
/// </summary>
public class NoBottomCoverallsTrigger : AutomationTrigger
{
}
