namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on counter out.
/// </summary>
public class CounterOutTrigger : AutomationTrigger
{
}
