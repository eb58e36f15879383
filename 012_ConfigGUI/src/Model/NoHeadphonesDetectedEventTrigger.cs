/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of NoHeadphonesDetected.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class NoHeadphonesDetectedEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.NoHeadphonesDetected;
}
