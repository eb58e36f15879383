/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of ShiftEvent.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class ShiftDetectedEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.ShiftEvent;
}
