/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of BackpackDetected.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class BackpackFoundEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.BackpackDetected;
}
