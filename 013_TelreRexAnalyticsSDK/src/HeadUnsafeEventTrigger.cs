namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on head unsafe.
/// </summary>
public class HeadUnsafeEventTrigger : AutomationTrigger
{
}
