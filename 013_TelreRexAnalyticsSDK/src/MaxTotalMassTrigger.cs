namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on max total mass.
/// </summary>
public class MaxTotalMassTrigger : AutomationTrigger
{
}
