namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on code not found.
/// </summary>
public class CodeNotFoundTrigger : AutomationTrigger
{
}
