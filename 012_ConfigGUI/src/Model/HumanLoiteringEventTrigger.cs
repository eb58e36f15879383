/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of HumanLoitering.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class HumanLoiteringEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.HumanLoitering;
}
