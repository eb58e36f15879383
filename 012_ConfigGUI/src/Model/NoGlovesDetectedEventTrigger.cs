/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of NoGlovesDetected.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class NoGlovesDetectedEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.NoGlovesDetected;
}
