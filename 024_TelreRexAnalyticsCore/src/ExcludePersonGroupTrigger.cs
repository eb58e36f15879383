/*
 * Fires on an identified face whose face object is not in the configured group; when no group is
 * set, every face passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Analytics.Core
{
    public class ExcludePersonGroupTrigger : AnalyticsEventTrigger<FaceIdentifiedEvent>
    {
        public Guid? GroupID { get; set; }

        protected override bool Matches(FaceIdentifiedEvent ev, IReadOnlyList<AnalyticsObject> objects)
        {
            if (GroupID == null)
                return true;

            // The face object is found by PersistentID among the frame's objects; if none is found
            // or it has no class data, the event is rejected.
            var face = objects.OfType<FaceObject>().FirstOrDefault(x => x.PersistentID == ev.PersistentID);
            var classData = face?.ClassData;
            return classData != null && classData.Groups.All(x => x.ID != GroupID);
        }
    }
}
