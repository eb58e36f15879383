namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on bird detected.
/// </summary>
public class BirdDetectedTrigger : AutomationTrigger
{
}
