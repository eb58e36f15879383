/*
 * Make and model models: AddCarModel holds both, CarBrandModel adds an id, and ModifyCarBrandModel
 * pairs an id with an AddCarModel payload.
 */
using System;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    public class AddCarModel
    {
        /// <summary>
        /// The JSON key is "make", while the property is named Brand.
        /// </summary>
        [JsonProperty("make")]
        public String Brand { get; set; }

        [JsonProperty("model")]
        public String Model { get; set; }
    }

    public class CarBrandModel : AddCarModel
    {
        [JsonProperty("id")]
        public String ID { get; set; }
    }

    // -- json-entities(#1) -- //
    public class ModifyCarBrandModel
    {
        [JsonProperty("id")]
        public String ID { get; set; }

        [JsonProperty("modify")]
        public AddCarModel Modify { get; set; }
    }
    // -- !json-entities(#1) -- //
}
