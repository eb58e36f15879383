/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of MaxHeightViolated.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class MaxHeightViolatedEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.MaxHeightViolated;
}
