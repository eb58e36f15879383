/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of NoGasMaskDetected.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class NoGasMaskDetectedEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.NoGasMaskDetected;
}
