namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on bus detected.
/// </summary>
public class BusDetectedTrigger : AutomationTrigger
{
}
