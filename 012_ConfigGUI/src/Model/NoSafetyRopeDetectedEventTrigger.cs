/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of NoSafetyRope.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class NoSafetyRopeDetectedEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.NoSafetyRope;
}
