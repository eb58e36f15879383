/*
 * Plate recognition events built on NumberEvent. The abstract base adds country, state, car id and
 * groups. The three concrete types differ only in the Event string their constructors set:
 * recognized, not recognized or not found.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using TelreRex.Analytics.SDK;



namespace TelreRex.Analytics.SDK
{
    public abstract class LicensePlateRecognitionEvent : NumberEvent
    {
        [JsonProperty("country")]
        public string Country { get; set; } = default!;

        [JsonProperty("state")]
        public NumberRecognitionState State { get; set; } = default!;

        /// <summary>
        /// car and groups are left out of the JSON when null, while country and state are always
        /// written.
        /// </summary>
        [JsonProperty("car", NullValueHandling = NullValueHandling.Ignore)]
        public string? CarID { get; set; }

        [JsonProperty("groups", NullValueHandling = NullValueHandling.Ignore)]
        public IReadOnlyList<string>? Groups { get; set; }
    }

    public class LicensePlateRecognizedEvent : LicensePlateRecognitionEvent
    {
        public LicensePlateRecognizedEvent ()
        {
            Event = "LicensePlateRecognition";
        }
    }

    public class LicensePlateNotRecognizedEvent : LicensePlateRecognitionEvent
    {
        public LicensePlateNotRecognizedEvent ()
        {
            Event = "LicensePlateNotRecognized";
        }
    }

    public class LicensePlateNotFoundEvent : LicensePlateRecognitionEvent
    {
        public LicensePlateNotFoundEvent ()
        {
            Event = "LicensePlateNotFound";
        }
    }
}
