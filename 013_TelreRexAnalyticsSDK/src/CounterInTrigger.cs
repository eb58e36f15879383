namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on counter in.
/// </summary>
public class CounterInTrigger : AutomationTrigger
{
}
