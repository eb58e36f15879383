namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on smoking detected.
/// </summary>
public class SmokingDetectedTrigger : AutomationTrigger
{
}
