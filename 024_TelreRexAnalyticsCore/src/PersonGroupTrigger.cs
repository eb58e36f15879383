/*
 * Fires on an identified face whose face object, found by PersistentID among the frame's objects,
 * belongs to the configured group; when no group is set, every face passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Analytics.Core
{
    public class PersonGroupTrigger : AnalyticsEventTrigger<FaceIdentifiedEvent>
    {
        public Guid? GroupID { get; set; }

        protected override bool Matches(FaceIdentifiedEvent ev, IReadOnlyList<AnalyticsObject> objects)
        {
            if (GroupID == null)
                return true;

            var face = objects.OfType<FaceObject>().FirstOrDefault(x => x.PersistentID == ev.PersistentID);
            var classData = face?.ClassData;
            // A face missing from the frame or lacking class data never matches a set group.
            return classData != null && classData.Groups.Any(x => x.ID == GroupID);
        }
    }
}
