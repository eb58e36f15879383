namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on object removed.
/// </summary>
public class ObjectRemovedTrigger : AutomationTrigger
{
}
