namespace TelreRex.Analytics.SDK;

/// <summary>
/// One automation rule of a channel: the trigger and the action it runs.
/// </summary>
public class AutomationSettings
{
    public AutomationTrigger Trigger { get; set; }

    public AutomationAction Action { get; set; }
}
