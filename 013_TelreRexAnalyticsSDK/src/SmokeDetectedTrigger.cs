namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on smoke detected.
/// </summary>
public class SmokeDetectedTrigger : AutomationTrigger
{
}
