/*
 * Holds request bodies for Newtonsoft.Json: one carries only an id under "id", the other a plate
 * number with its country.
 */
using System;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    public class DeleteRequest
    {
        [JsonProperty("id")]
        public String ID { get; set; }
    }

    // -- json-entities(#1) -- //
    public class FindCarByNumberRequest
    {
        [JsonProperty("number")]
        public String Number { get; set; }

        [JsonProperty("country")]
        public String Country { get; set; }
    }
    // -- !json-entities(#1) -- //
}
