namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on body unsafe.
/// </summary>
public class BodyUnsafeEventTrigger : AutomationTrigger
{
}
