/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of WeaponDetected.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class WeaponDetectedTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.WeaponDetected;
}
