namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on device inactivated.
/// </summary>
public class DeviceInactivatedTrigger : AutomationTrigger
{
}
