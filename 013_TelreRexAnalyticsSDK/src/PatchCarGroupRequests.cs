/*
 * Group models in the same shape as the color ones: AddCarGroup holds a name and a UInt32 color,
 * CarGroup adds an id, and ModifyCarGroup pairs an id with an AddCarGroup payload.
 */
using System;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    public class ModifyCarGroup
    {
        [JsonProperty("id")]
        public String ID { get; set; }

        [JsonProperty("modify")]
        public AddCarGroup Modify { get; set; }
    }

    public class CarGroup : AddCarGroup
    {
        [JsonProperty("id")]
        public String ID { get; set; }
    }

    // -- json-entities(#1) -- //
    public class AddCarGroup
    {
        [JsonProperty("name")]
        public String Name { get; set; }

        [JsonProperty("color")]
        public UInt32 Color { get; set; }
    }
    // -- !json-entities(#1) -- //
}
