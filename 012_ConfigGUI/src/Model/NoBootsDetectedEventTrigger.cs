/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of NoBootsDetected.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class NoBootsDetectedEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.NoBootsDetected;
}
