/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of LegUnsafeEvent.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class LegUnsafeEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.LegUnsafeEvent;
}
