namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on no glasses detected.
/// </summary>
public class NoGlassesDetectedEventTrigger : AutomationTrigger
{
}
