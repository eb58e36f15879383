namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on wrong direction.
/// </summary>
public class WrongDirectionTrigger : AutomationTrigger
{
}
