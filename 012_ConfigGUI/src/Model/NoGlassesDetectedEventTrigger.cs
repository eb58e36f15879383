/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of NoGlassesDetected.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class NoGlassesDetectedEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.NoGlassesDetected;
}
