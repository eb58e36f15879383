namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on no face mask.
/// </summary>
public class NoFaceMaskTrigger : AutomationTrigger
{
}
