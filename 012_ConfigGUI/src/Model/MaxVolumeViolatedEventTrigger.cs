/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of MaxVolumeViolated.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class MaxVolumeViolatedEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.MaxVolumeViolated;
}
