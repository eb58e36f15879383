/*
 * Fires on a recognized plate whose car shares no group ID with the configured list; when no list
 * is set, every plate passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Analytics.Core
{
    public class ExcludeCarGroupTrigger : AnalyticsEventTrigger<LicensePlateRecognizedEvent>
    {
        public IReadOnlyList<Guid> Groups { get; set; }

        protected override bool Matches(LicensePlateRecognizedEvent ev, IReadOnlyList<AnalyticsObject> objects)
        {
            if (Groups == null)
                return true;

            var groups = ev.Car?.Groups;
            // A car that is unknown or in no group is rejected, not treated as outside every
            // group.
            if (groups == null || groups.Count == 0)
                return false;

            // An empty configured list intersects nothing, so any grouped car passes.
            return !groups.Select(x => x.ID).Intersect(Groups).Any();
        }
    }
}
