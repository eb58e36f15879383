namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on train detected.
/// </summary>
public class TrainDetectedTrigger : AutomationTrigger
{
}
