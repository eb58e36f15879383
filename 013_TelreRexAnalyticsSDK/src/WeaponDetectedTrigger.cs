namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on weapon detected.
/// </summary>
public class WeaponDetectedTrigger : AutomationTrigger
{
}
