/*
 * Analytics event trigger with a fixed, JSON-serialized EventType of GestureReaction.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class GestureReactionEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.GestureReaction;
}
