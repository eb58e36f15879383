/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of SmokingDetected.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class SmokingDetectedTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.SmokingDetected;
}
