namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on motobike detected.
/// </summary>
public class MotobikeDetectedTrigger : AutomationTrigger
{
}
