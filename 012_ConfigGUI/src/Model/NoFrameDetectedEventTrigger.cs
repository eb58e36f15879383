/*
 * Fixes this trigger's event type to NoFrameDetected and has Json.NET serialize it.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class NoFrameDetectedEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.NoFrameDetected;
}
