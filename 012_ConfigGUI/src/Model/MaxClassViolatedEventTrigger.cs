/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of MaxClassViolated.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class MaxClassViolatedEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.MaxClassViolated;
}
