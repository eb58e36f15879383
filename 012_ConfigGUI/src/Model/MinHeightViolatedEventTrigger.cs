/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of MinHeightViolated.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class MinHeightViolatedEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.MinHeightViolated;
}
