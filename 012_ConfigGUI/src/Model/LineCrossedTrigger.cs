/*
 * Defines line-crossing triggers for the in and out directions, each with a fixed event type and a
 * starting setting for the given line index. SetIndex replaces CurrentSetting with the
 * AvailableSettings entry whose Index matches, or with null when none does.
 */
using System.Linq;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.ViewModel.EditChannelModules;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK;


namespace ConfigGUI.Model;

public abstract class LineCrossedTrigger : AnalyticsEventTrigger
{
    public void SetIndex(int index)
    {
        CurrentSetting = AvailableSettings.FirstOrDefault(x => x.Index == index);
    }
}

public class LineCrossedInTrigger : LineCrossedTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.LineCrossedIn;

    public LineCrossedInTrigger(int index)
    {
        CurrentSetting = new LineCrossedSettings(index);
    }
}

public class LineCrossedOutTrigger : LineCrossedTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.LineCrossedOut;

    public LineCrossedOutTrigger(int index)
    {
        CurrentSetting = new LineCrossedSettings(index);
    }
}
