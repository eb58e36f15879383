/*
 * Base for intrusion triggers: the constructor creates settings for the given index, and SetIndex
 * later picks a matching entry from AvailableSettings instead.
 */
using System.Linq;

namespace ConfigGUI.Model
{
    public abstract class IntrusionTrigger : AnalyticsEventTrigger
    {
        protected IntrusionTrigger(int index)
        {
            CurrentSetting = new IntrusionSettings(index);
        }

        public void SetIndex(int index)
        {
            // If no entry has that index, FirstOrDefault returns the default value, which replaces
            // the previous setting.
            CurrentSetting = AvailableSettings.FirstOrDefault(x => x.Index == index);
        }
    }
}
