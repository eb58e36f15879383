/*
 * Models for editing a trace. ModifyCarTraceRequest names the trace and carries a ModifyCarTrace,
 * which adds country and state to the number and direction of ModifyNumberEvent.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using TelreRex.Analytics.SDK;



namespace TelreRex.Analytics.SDK
{
    // -- json-entities(#1) -- //
    public class ModifyCarTraceRequest
    {
        [JsonProperty("trace")]
        public String TraceId { get; set; }

        [JsonProperty("modify", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public ModifyCarTrace Modify { get; set; }
    }

    // -- json-entities(#2) -- //
    public class ModifyNumberEvent
    {
        /// <summary>
        /// Every edit field is nullable and ignored when null, so only set fields are sent; setting
        /// just Number gives {"number": "..."}.
        /// </summary>
        [JsonProperty("number", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public String Number { get; set; }

        [JsonProperty("direction", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public MovingDirection? Direction { get; set; }
    }

    public class ModifyCarTrace : ModifyNumberEvent
    {
        [JsonProperty("country", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public String Country { get; set; }

        [JsonProperty("state", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public NumberRecognitionState? State { get; set; }
    }
    // -- !json-entities(#2) -- //
    // -- !json-entities(#1) -- //
}
