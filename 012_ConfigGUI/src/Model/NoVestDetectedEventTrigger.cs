/*
 * Fixes this trigger's event type to NoVestDetected and has Json.NET serialize it.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class NoVestDetectedEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.NoVestDetected;
}
