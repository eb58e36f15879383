/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of BodyUnsafeEvent.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class BodyUnsafeEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.BodyUnsafeEvent;
}
