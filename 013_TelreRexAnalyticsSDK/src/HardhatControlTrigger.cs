namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on hardhat control.
/// </summary>
public class HardhatControlTrigger : AutomationTrigger
{
}
