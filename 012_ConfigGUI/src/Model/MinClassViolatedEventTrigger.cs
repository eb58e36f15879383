/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of MinClassViolated.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class MinClassViolatedEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.MinClassViolated;
}
