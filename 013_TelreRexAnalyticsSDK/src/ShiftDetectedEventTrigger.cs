namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on shift detected.
/// </summary>
public class ShiftDetectedEventTrigger : AutomationTrigger
{
}
