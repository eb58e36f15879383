namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on bicycle detected.
/// </summary>
public class BicycleDetectedTrigger : AutomationTrigger
{
}
