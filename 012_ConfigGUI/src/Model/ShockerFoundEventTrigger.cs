/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of ShockerDetected.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class ShockerFoundEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.ShockerDetected;
}
