/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of PoseDetected.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class PoseDetectedEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.PoseDetected;
}
