/*
 * Fires on an identified face whose PersistentID equals the configured PersonID, or on any
 * identified face when PersonID is unset.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    public class PersonTrigger : AnalyticsEventTrigger<FaceIdentifiedEvent>
    {
        public Guid? PersonID { get; set; }

        protected override bool Matches(FaceIdentifiedEvent ev, IReadOnlyList<AnalyticsObject> objects)
        {
            return PersonID == null || PersonID == ev.PersistentID;
        }
    }
}
