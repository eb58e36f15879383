/*
 * Fires on a recognized plate whose car belongs to the configured group, or on any recognized
 * plate when no group is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Analytics.Core
{
    public class CarGroupTrigger : AnalyticsEventTrigger<LicensePlateRecognizedEvent>
    {
        public Guid? GroupID { get; set; }

        protected override bool Matches(LicensePlateRecognizedEvent ev, IReadOnlyList<AnalyticsObject> objects)
        {
            if (GroupID == null)
                return true;

            // An unknown car, or one with no group list, never matches a set group.
            var groups = ev.Car?.Groups;
            return groups != null && groups.Any(x => x.ID == GroupID);
        }
    }
}
