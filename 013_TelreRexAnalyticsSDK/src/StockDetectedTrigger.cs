namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on stock detected.
/// </summary>
public class StockDetectedTrigger : AutomationTrigger
{
}
