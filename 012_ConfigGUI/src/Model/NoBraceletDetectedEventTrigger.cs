/*
 * Fixes this trigger's event type to NoBraceletDetected and has Json.NET serialize it.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class NoBraceletDetectedEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.NoBraceletDetected;
}
