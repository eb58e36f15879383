/*
 * Intrusion trigger for entering an area; it passes its index to IntrusionTrigger and reports
 * EventTriggerType.IntrusionEntered.
 */
using Newtonsoft.Json;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.Model
{
    public class IntrusionEnteredTrigger : IntrusionTrigger
    {
        public IntrusionEnteredTrigger(int index) : base(index)
        {
        }

        [JsonProperty]
        public override EventTriggerType EventType => EventTriggerType.IntrusionEntered;
    }
}
