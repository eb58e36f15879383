/*
 * Holds one interval's activity value for a zone; Duration is computed from the two timestamps and
 * is left out of JSON serialization.
 */
using Newtonsoft.Json;
using System;

namespace TelreRex.Analytics.SDK
{
    public class DeviceActivityIntervalReport
    {
        public DateTime StartDateTime { get; init; }

        public DateTime EndDateTime { get; init; }

        [JsonIgnore]
        public TimeSpan Duration => EndDateTime - StartDateTime;

        public double Activity { get; set; }

        public int ZoneId { get; set; }
    }
}
