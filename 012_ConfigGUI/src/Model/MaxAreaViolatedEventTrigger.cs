/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of MaxAreaViolated.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class MaxAreaViolatedEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.MaxAreaViolated;
}
