/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of MinVolumeViolated.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class MinVolumeViolatedEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.MinVolumeViolated;
}
