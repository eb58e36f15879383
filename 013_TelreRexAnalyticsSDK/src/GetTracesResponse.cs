/*
 * Response model for fetched traces. Each LicensePlateAppearance holds the channel, the time span,
 * the scene and plate frames, the read number with its country, confidence, direction and state,
 * plus an optional class and speed.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    public class GetTracesResponse
    {
        [JsonProperty ("traces")]
        public List<LicensePlateAppearance> Traces { get; set; }
    }

    public class LicensePlateAppearance
    {
        [JsonProperty ("id")]
        public String ID { get; set; }

        [JsonProperty ("channel_uuid")]
        public String ChannelUuid { get; set; }

        /// <summary>
        /// Start and end are non-nullable DateTime, so a missing key leaves the type's default,
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty ("start")]
        public DateTime StartTime { get; set; }

        [JsonProperty ("end")]
        public DateTime EndTime { get; set; }

        [JsonProperty ("scene")]
        public PhotoWithData SceneFrame { get; set; }

        [JsonProperty ("number_frames")]
        public List<PhotoWithData> NumberFrames { get; set; }

        [JsonProperty ("modified")]
        public Boolean WasModified { get; set; }

        [JsonProperty ("number")]
        public String Number { get; set; }

        [JsonProperty ("country")]
        public String Country { get; set; }

        [JsonProperty ("car")]
        public String CarID { get; set; }

        [JsonProperty ("confidence")]
        public Int32 Confidence { get; set; }

        [JsonProperty ("direction")]
        public MovingDirection Direction { get; set; }

        [JsonProperty ("state")]
        public NumberRecognitionState State { get; set; } = default!;

        [JsonProperty ("class_type", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public ObjectClassType ClassType { get; set; } = default!;

        /// <summary>
        /// A speed of 0 and a default ClassType are omitted when this object is serialized; Ignore
        /// does not change how missing keys are read.
        /// </summary>
        [JsonProperty ("speed", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Single Speed { get; set; } = 0;
    }
}
