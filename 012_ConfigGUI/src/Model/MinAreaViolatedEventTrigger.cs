/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of MinAreaViolated.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class MinAreaViolatedEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.MinAreaViolated;
}
