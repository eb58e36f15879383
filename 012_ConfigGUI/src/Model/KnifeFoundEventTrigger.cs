/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of KnifeDetected.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class KnifeFoundEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.KnifeDetected;
}
