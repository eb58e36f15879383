/*
 * Request and response bodies for the general event search, serialized with Newtonsoft.Json:
 * FindEventsRequest narrows by time range, channels, order, count and event or object type rules,
 * and FindEventsResponse returns a list of strings.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    public class FindEventsRequest
    {
        [JsonProperty("start", DefaultValueHandling = DefaultValueHandling.Include)]
        public DateTime? StartTime { get; set; }
        
        [JsonProperty("end", DefaultValueHandling = DefaultValueHandling.Include)]
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// Obsolete in favour of ChannelsFilter and marked CanBeNull; it still serializes under
        /// "cameras", so one request can send both keys.
        /// </summary>
        [JsonProperty("cameras", DefaultValueHandling = DefaultValueHandling.Include)]
        [CanBeNull]
        [Obsolete("Use 'channelsFilter' instead")]
        public IReadOnlyList<string> Markers { get; set; }
        
        [JsonProperty("channelsFilter", DefaultValueHandling = DefaultValueHandling.Include)]
        [CanBeNull]
        public IReadOnlyList<FindChannelFilter> ChannelsFilter { get; set; }
        
        [JsonProperty("descending", DefaultValueHandling = DefaultValueHandling.Include)]
        public bool? OrderByDescending { get; set; }
        
        [JsonProperty("count", DefaultValueHandling = DefaultValueHandling.Include)]
        public int? Count { get; set; }

        /// <summary>
        /// EventFilters nests two IncludeExcludeRule values, one over EventType and one over
        /// ObjectClassType, under the "filters" key.
        /// </summary>
        [JsonProperty("filters", DefaultValueHandling = DefaultValueHandling.Include)]
        public EventFilters Filters { get; set; }
    }
    
    public class EventFilters
    {
        [JsonProperty("eventTypes", DefaultValueHandling = DefaultValueHandling.Include)]
        public IncludeExcludeRule<EventType> EventTypes { get; set; }
        
        [JsonProperty("objectTypes", DefaultValueHandling = DefaultValueHandling.Include)]
        public IncludeExcludeRule<ObjectClassType> ObjectTypes { get; set; }
    }

    /// <summary>
    /// The result of the non-versioned method <see cref="IAnalyticsService.FindEvents"/>
    /// </summary>
    public class FindEventsResponse
    {
        /// <summary>
        /// A mutable List&lt;string&gt;, where the other response bodies use IReadOnlyList.
        /// </summary>
        [JsonProperty("events")]
        public List<string> Events { get; set; }
    }
}
