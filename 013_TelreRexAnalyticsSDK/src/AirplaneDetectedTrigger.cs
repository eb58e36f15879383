namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on airplane detected.
/// </summary>
public class AirplaneDetectedTrigger : AutomationTrigger
{
}
