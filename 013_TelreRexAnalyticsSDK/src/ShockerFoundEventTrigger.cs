namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on shocker found.
/// </summary>
public class ShockerFoundEventTrigger : AutomationTrigger
{
}
