/*
 * Trigger that reports ZoneActive; each new instance starts with settings for the given zone
 * index.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class ZoneActiveTrigger : ZoneActivityTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.ZoneActive;

    public ZoneActiveTrigger(int index)
    {
        CurrentSetting = new ZoneActiveSettings(index);
    }
}
