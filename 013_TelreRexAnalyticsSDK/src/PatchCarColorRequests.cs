/*
 * Color models: AddCarColor holds a name and a UInt32 color, CarColor adds an id, and
 * ModifyCarColor pairs an id with an AddCarColor payload.
 */
using System;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    // -- json-entities(#1) -- //
    public class AddCarColor
    {
        [JsonProperty("name")]
        public String Name { get; set; }

        /// <summary>
        /// Not nullable and not ignored, so an unset color is written as 0.
        /// </summary>
        [JsonProperty("color")]
        public UInt32 Color { get; set; }
    }
    // -- !json-entities(#1) -- //

    public class CarColor : AddCarColor
    {
        [JsonProperty("id")]
        public String ID { get; set; }
    }

    public class ModifyCarColor
    {
        [JsonProperty("id")]
        public String ID { get; set; }

        [JsonProperty("modify")]
        public AddCarColor Modify { get; set; }
    }
}
