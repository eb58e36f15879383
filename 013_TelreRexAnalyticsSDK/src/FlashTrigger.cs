namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on flash.
/// </summary>
public class FlashTrigger : AutomationTrigger
{
}
