/*
 * Base shape of a realtime alarm event for Newtonsoft JSON: subclasses supply the event_type
 * value, while the base holds the id, timestamp, causing event and triggered channel groups.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    public abstract class AlarmEventRealtime
    {
        /// <summary>
        /// Same text as the JsonProperty name on EventType.
        /// </summary>
        public const string EventTypeJsonPropertyName = "event_type";
        [JsonProperty("event_type")]
        public abstract string EventType { get; }

        [JsonProperty("id")]
        public Guid ID { get; set; }

        [JsonProperty("timestamp")]
        public DateTime Timestamp { get; set; }

        [JsonProperty("cause_event")]
        public AnalyticsEvent CauseEvent { get; set; }

        [JsonProperty("channels_groups")]
        public IReadOnlyList<ChannelsGroup> TriggeredChannelsGroups { get; set; }
    }
}
