namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on no babushka detected.
/// </summary>
public class NoBabushkaDetectedEventTrigger : AutomationTrigger
{
}
