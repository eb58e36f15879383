namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on arm unsafe.
/// </summary>
public class ArmUnsafeEventTrigger : AutomationTrigger
{
}
