namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on object left.
/// </summary>
public class ObjectLeftTrigger : AutomationTrigger
{
}
