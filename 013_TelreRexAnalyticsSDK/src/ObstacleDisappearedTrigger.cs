namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on obstacle disappeared.
/// </summary>
public class ObstacleDisappearedTrigger : AutomationTrigger
{
}
