/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of NoCap.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class NoCapDetectedEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.NoCap;
}
