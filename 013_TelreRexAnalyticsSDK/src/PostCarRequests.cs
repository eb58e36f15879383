using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    // -- json-entities(#1) -- //
    public class CarAddInfo
    {
        // Числовой регистрационный знак (без префикса ISO)
        [JsonProperty("number")]
        public String Number { get; set; }

        // Префикс (код страны) согласно стандарту ISO 3166-1 Alpha-2
        [JsonProperty("country")]
        public String Country { get; set; }

        // Id владельца автомобиля
        [JsonProperty("owner")]
        public String AutoOwnerID { get; set; }

        // Id цвета автомобиля
        [JsonProperty("color")]
        public String ColorId { get; set; }

        // Id организации, в которой зарегистрирован автомобиль
        [JsonProperty("organization")]
        public String AutoOrganizationId { get; set; }

        // Id марки/модели автомобиля
        [JsonProperty("model")]
        public String ModelID { get; set; }

         // Id группы, в которой состоит автомобиль
        [JsonProperty("groups")]
        public List<CarGroup> Groups { get; set; }

        // Дополнительная информация
        [JsonProperty("info")]
        public String Information { get; set; }
    }

    /// <summary>
    /// Edit request: Modify reuses the add shape, and with no ignore options every field, even a
    /// null one, is serialized.
    /// </summary>
    public class CarEditInfo
    {
        [JsonProperty("id")]
        public String ID { get; set; }

        /// <summary>
        /// All CarAddInfo fields are written, so unset ones go out as nulls.
        /// </summary>
        [JsonProperty("modify")]
        public CarAddInfo Modify { get; set; }
    }
    // -- !json-entities(#1) -- //
}
