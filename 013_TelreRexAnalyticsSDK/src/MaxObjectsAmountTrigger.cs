namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on max objects amount.
/// </summary>
public class MaxObjectsAmountTrigger : AutomationTrigger
{
}
