/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of NoHelmetDetected.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class NoHelmetDetectedEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.NoHelmetDetected;
}
