namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on no headphones detected.
/// </summary>
public class NoHeadphonesDetectedEventTrigger : AutomationTrigger
{
}
