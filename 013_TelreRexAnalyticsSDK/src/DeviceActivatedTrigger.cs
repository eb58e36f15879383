namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on device activated.
/// </summary>
public class DeviceActivatedTrigger : AutomationTrigger
{
}
