/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of PhoneDetected.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class PhoneFoundEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.PhoneDetected;
}
