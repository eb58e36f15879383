/*
 * Gives the shape of the JSON license, mapped by Newtonsoft property names. Fields absent from the
 * JSON keep these initializers, so an empty object gives 4 channels, a DateTime.MinValue
 * expiration and empty dictionaries; no ranges are checked here.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core.Protection
{
    internal class SoftLicenseFile
    {
        [JsonProperty("channels")]
        public int MaxChannelsCount { get; set; } = 4;

        [JsonProperty("external_channels")]
        public int MaxExternalChannelsCount { get; set; }

        [JsonProperty("expires")]
        public DateTime Expiration { get; set; } = DateTime.MinValue;

        [JsonProperty("modules")]
        public Dictionary<string, int> Modules { get; set; } = new Dictionary<string, int>();

        [JsonProperty("options")]
        public Dictionary<string, int> Options { get; set; } = new Dictionary<string, int>();

        [JsonProperty("reports")]
        public Dictionary<string, int> Reports { get; set; } = new Dictionary<string, int>();
    }
}
