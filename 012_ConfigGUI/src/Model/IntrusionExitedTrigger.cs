/*
 * Intrusion trigger for leaving an area; it passes its index to IntrusionTrigger and reports
 * EventTriggerType.IntrusionExited.
 */
using Newtonsoft.Json;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.Model
{
    public class IntrusionExitedTrigger : IntrusionTrigger
    {
        public IntrusionExitedTrigger(int index) : base(index)
        {
        }

        [JsonProperty]
        public override EventTriggerType EventType => EventTriggerType.IntrusionExited;
    }
}
