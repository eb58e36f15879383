/*
 * Records one object that failed to migrate, with its Id and a type name. Each subclass's
 * parameterless constructor sets ObjectType to the subclass's own name, so every serialized record
 * carries a string telling which kind it is.
 */
using Newtonsoft.Json;
using System;

namespace TelreRex.Analytics.SDK
{
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class MigrationFailedObject
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("object_type")]
        public string ObjectType { get; set; }

    }

    public class FaceObjectMigrationFailed : MigrationFailedObject
    {
        public FaceObjectMigrationFailed()
        {
            ObjectType = nameof(FaceObjectMigrationFailed);
        }

        /// <summary>
        /// Chaining to this() sets ObjectType before Id and FaceObjectId are assigned, so both
        /// constructors produce the same type name.
        /// </summary>
        public FaceObjectMigrationFailed(Guid id, int faceObjectId) : this()
        {
            Id = id;
            FaceObjectId = faceObjectId;
        }

        [JsonProperty("face_object_id")]
        public int FaceObjectId { get; set; }
    }

    public class PersonObjectMigrationFailed : MigrationFailedObject
    {
        public PersonObjectMigrationFailed()
        {
            ObjectType = nameof(PersonObjectMigrationFailed);
        }

        public PersonObjectMigrationFailed(Guid id, Guid personObjectId) : this()
        {
            Id = id;
            PersonObjectId = personObjectId;
        }

        [JsonProperty("person_object_id")]
        public Guid PersonObjectId { get; set; }
    }
}
