namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on fire detected.
/// </summary>
public class FireDetectedTrigger : AutomationTrigger
{
}
