/*
 * Tracks the progress of a migration over face objects and persons. The totals are fixed at
 * construction, callers set the completed counts, and failures are recorded by adding ids to the
 * two lists.
 */
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    public class FaceMigrationProgressResult : IMigrationProgressResult
    {
        public FaceMigrationProgressResult(int faceObjectCount, int personCount)
        {
            AllFaceObjectCount = faceObjectCount;
            AllPersonCount = personCount;
            FailedFaceObjects = new List<int>();
            FailedPersons = new List<Guid>();
        }

        public int FaceObjectMigrateComplete { get; set; }

        public int PersonMigrateComplete { get; set; }

        public int AllFaceObjectCount { get; }

        public int AllPersonCount { get; }

        public IList<int> FailedFaceObjects { get; set; }

        public IList<Guid> FailedPersons { get; set; }

        /// <summary>
        /// Failures are counted from the sizes of the lists, so each entry added to either list
        /// counts as one failure.
        /// </summary>
        public int GetFailedObjectsCount() => FailedFaceObjects.Count + FailedPersons.Count;

        public int GetSuccessfulObjectsCount() => FaceObjectMigrateComplete + PersonMigrateComplete;

        public int GetTotalObjectsCount() => AllFaceObjectCount + AllPersonCount;

        public int GetProgress()
        {
            var total = GetTotalObjectsCount();
            // Failed items count toward progress too. Example: 40 face objects and 10 persons,
            // with 25 completed and 3 failed, give (25+3)*100/50 = 56 by integer division. A zero
            // total returns 0 instead of dividing by zero.
            return total == 0 ? 0 : (GetSuccessfulObjectsCount() + GetFailedObjectsCount()) * 100 / total;
        }
    }
}
