namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on defocus.
/// </summary>
public class DefocusTrigger : AutomationTrigger
{
}
