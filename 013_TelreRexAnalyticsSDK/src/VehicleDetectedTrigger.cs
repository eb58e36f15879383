namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on vehicle detected.
/// </summary>
public class VehicleDetectedTrigger : AutomationTrigger
{
}
