namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on object detected.
/// </summary>
public class ObjectDetectedTrigger : AutomationTrigger
{
}
