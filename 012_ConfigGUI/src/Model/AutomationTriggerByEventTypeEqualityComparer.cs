/*
 * Compares automation triggers by EventType alone and hashes that same value, so hashed
 * collections keep one trigger per event type.
 */
using System.Collections.Generic;

namespace ConfigGUI.Model
{
    public class AutomationTriggerByEventTypeEqualityComparer : IEqualityComparer<IAutomationTrigger>
    {
        public bool Equals(IAutomationTrigger x, IAutomationTrigger y)
        {
            // Accepts any IAutomationTrigger and does no null check.
            return x.EventType == y.EventType;
        }

        public int GetHashCode(IAutomationTrigger obj)
        {
            return obj.EventType.GetHashCode();
        }
    }
}
