namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on phone found.
/// </summary>
public class PhoneFoundEventTrigger : AutomationTrigger
{
}
