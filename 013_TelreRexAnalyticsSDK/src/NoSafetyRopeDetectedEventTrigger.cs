namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on no safety rope detected.
/// </summary>
public class NoSafetyRopeDetectedEventTrigger : AutomationTrigger
{
}
