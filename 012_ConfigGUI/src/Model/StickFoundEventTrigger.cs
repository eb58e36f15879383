/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of StickDetected.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class StickFoundEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.StickDetected;
}
