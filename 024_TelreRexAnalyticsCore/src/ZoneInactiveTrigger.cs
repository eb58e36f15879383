/*
 * Fires on a zone-inactive event whose ObjectNumber equals the configured ZoneID; no value matches
 * every zone.
 */
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    public class ZoneInactiveTrigger : AnalyticsEventTrigger<ZoneInactiveEvent>
    {
	    public int ZoneID { get; set; }

        protected override bool Matches(ZoneInactiveEvent ev, IReadOnlyList<AnalyticsObject> objects)
        {
            return ZoneID == ev.ObjectNumber;
        }
    }
}
