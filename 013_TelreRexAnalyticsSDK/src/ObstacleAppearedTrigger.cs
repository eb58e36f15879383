namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on obstacle appeared.
/// </summary>
public class ObstacleAppearedTrigger : AutomationTrigger
{
}
