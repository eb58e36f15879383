namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on darken.
/// </summary>
public class DarkenTrigger : AutomationTrigger
{
}
