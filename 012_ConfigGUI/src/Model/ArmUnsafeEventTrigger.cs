/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of ArmUnsafeEvent.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class ArmUnsafeEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.ArmUnsafeEvent;
}
