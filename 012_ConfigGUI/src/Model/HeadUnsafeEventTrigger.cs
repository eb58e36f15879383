/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of HeadUnsafeEvent.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class HeadUnsafeEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.HeadUnsafeEvent;
}
