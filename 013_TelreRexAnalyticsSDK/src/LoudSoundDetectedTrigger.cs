namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on loud sound detected.
/// </summary>
public class LoudSoundDetectedTrigger : AutomationTrigger
{
}
