/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of GunDetected.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class GunFoundEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.GunDetected;
}
