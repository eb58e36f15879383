/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of SprayDetected.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class SprayFoundEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.SprayDetected;
}
