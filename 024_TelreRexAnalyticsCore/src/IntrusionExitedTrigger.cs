/*
 * Fires on an intrusion-exited event whose AreaID equals the configured one; no value matches
 * every area.
 */
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    public class IntrusionExitedTrigger : AnalyticsEventTrigger<IntrusionExitedEvent>
    {
        public int AreaID { get; set; }

        protected override bool Matches(IntrusionExitedEvent ev, IReadOnlyList<AnalyticsObject> objects)
        {
            return AreaID == ev.AreaID;
        }
    }
}
