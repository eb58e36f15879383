/*
 * Report of a service migration's status, detail, update time and object counts. Its list of
 * failed objects uses the concrete type to tell a failed face object, identified by an int, from a
 * failed person, identified by a Guid.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    public class ServiceMigrationReport
    {
        public string MigrationId { get; set; }

        public string MigrationDetail { get; set; }

        public DateTime UpdatedDateTime { get; set; }

        public MigrationStatus Status { get; set; }

        public int TotalObjectsCount { get; set; }

        public int SuccessfulObjects { get; set; }

        public int FailedObjectsCount { get; set; }

        /// <summary>
        /// Starts as an empty list, so failures can be added without creating it first. The count
        /// properties are set separately and are not derived from this list.
        /// </summary>
        public List<ServiceMigrationFailedObjects> FailedObjects { get; set; } =
            new List<ServiceMigrationFailedObjects>();
    }

    public abstract class ServiceMigrationFailedObjects
    {
        public Guid Id { get; set; }
    }

    public class FaceObjectMigrationServiceMigrationFailed : ServiceMigrationFailedObjects
    {
        public int FaceObjectId { get; set; }
    }

    public class PersonMigrationServiceMigrationFailed : ServiceMigrationFailedObjects
    {
        public Guid PersonObjectId { get; set; }
    }
}
