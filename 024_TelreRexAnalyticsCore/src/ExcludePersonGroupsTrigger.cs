/*
 * Fires on an identified face whose face object shares no group ID with the configured list; when
 * no list is set, every face passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Analytics.Core
{
    public class ExcludePersonGroupsTrigger : AnalyticsEventTrigger<FaceIdentifiedEvent>
    {
        public IReadOnlyList<Guid> Groups { get; set; }

        protected override bool Matches(FaceIdentifiedEvent ev, IReadOnlyList<AnalyticsObject> objects)
        {
            if (Groups == null)
                return true;

            var groups = objects.OfType<FaceObject>().FirstOrDefault(x => x.PersistentID == ev.PersistentID)?.ClassData?.Groups;
            // A face that is missing from the frame, has no class data or has no groups is
            // rejected rather than passed.
            if (groups == null || groups.Count == 0)
                return false;

            // An empty configured list intersects nothing, so any grouped face passes.
            return !groups.Select(x => x.ID).Intersect(Groups).Any();
        }
    }
}
