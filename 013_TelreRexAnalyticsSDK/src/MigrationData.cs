using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK {

    /// <summary>
    /// Holds the id and status common to both status shapes below.
    /// </summary>
    public abstract class MigrationDataBase
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("status")]
        public MigrationStatus Status { get; set; }
    }

    //у версиях до 5.10 результатом запроса состояния миграции является MigrationData, начиная с 5.11 - MigrationDataInfo
    public class MigrationData : MigrationDataBase
    {
        [JsonProperty("is_available")]
        public bool IsAvailable { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// These fields are nullable, so a field the answer omits or sends as null stays null
        /// instead of reading as zero.
        /// </summary>
        [JsonProperty("last_update")]
        public DateTime? LastUpdate { get; set; }

        [JsonProperty("total_count")]
        public int? TotalObjectsCount { get; set; }

        [JsonProperty("success_count")]
        public int? SuccessfulObjectsCount { get; set; }

        [JsonProperty("failed_count")]
        public int? FailedObjectsCount { get; set; }
    }

    /// <summary>
    /// данные по текущему состоянию миграции начиная с версии 5.11
    /// на данный момент нельзя получить отчёт о ходе миграции версий до 5.11
    /// </summary>
    public class MigrationDataInfo : MigrationDataBase
    {

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("progress")]
        public int Progress { get; set; }

        /// <summary>
        /// Unlike MigrationData, these are non-nullable: an absent count reads as 0, and a JSON
        /// null makes Newtonsoft.Json throw while reading.
        /// </summary>
        [JsonProperty("total_count")]
        public int TotalObjectsCount { get; set; }

        [JsonProperty("success_count")]
        public int SuccessfulObjectsCount { get; set; }

        [JsonProperty("failed_count")]
        public int FailedObjectsCount { get; set; }
    }

    /// <summary>
    /// результат запроса состояния миграции начиная с версии 5.11Integrity
    /// на данный момент отчёт формируется только в случае успешного завершения миграции
    /// </summary>
    public class MigrationDataReport : MigrationData
    {
        /// <summary>
        /// The elements are of an abstract type, so reading them needs type-name handling or a
        /// converter in the serializer settings to pick the concrete class.
        /// </summary>
        [JsonProperty("failed_objects")]
        public List<MigrationFailedObject> FailedObjects { get; set; }
    }
}
