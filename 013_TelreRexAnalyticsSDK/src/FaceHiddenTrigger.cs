namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on face hidden.
/// </summary>
public class FaceHiddenTrigger : AutomationTrigger
{
}
