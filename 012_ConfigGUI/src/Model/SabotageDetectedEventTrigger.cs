/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of SabotageEvent.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class SabotageDetectedEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.SabotageEvent;
}
