/*
 * Trigger that reports ZoneInactive; each new instance starts with inactive-zone settings built
 * for the given zone index.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class ZoneInactiveTrigger : ZoneActivityTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.ZoneInactive;
    
    public ZoneInactiveTrigger(int index)
    {
        CurrentSetting = new ZoneInactiveSettings(index);
    }
}
