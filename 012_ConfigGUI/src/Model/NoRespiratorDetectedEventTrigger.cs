/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of NoRespiratorDetected.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class NoRespiratorDetectedEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.NoRespiratorDetected;
}
