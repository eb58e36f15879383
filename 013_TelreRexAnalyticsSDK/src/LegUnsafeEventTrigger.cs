namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on leg unsafe.
/// </summary>
public class LegUnsafeEventTrigger : AutomationTrigger
{
}
