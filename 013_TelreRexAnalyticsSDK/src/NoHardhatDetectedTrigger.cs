namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on no hardhat detected.
/// </summary>
public class NoHardhatDetectedTrigger : AutomationTrigger
{
}
