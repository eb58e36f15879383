/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of NoBabushkaDetected.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class NoBabushkaDetectedEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.NoBabushkaDetected;
}
