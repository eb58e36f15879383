using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    /// <summary>
    /// The class represents the request body of the non-versioned method <see cref="IAnalyticsService.FindWagonEvents"/>
    /// </summary>
    public class FindWagonEventsRequest
    {
        [JsonProperty("start", DefaultValueHandling = DefaultValueHandling.Include)]
        public DateTime? StartTime { get; set; }
        
        [JsonProperty("end", DefaultValueHandling = DefaultValueHandling.Include)]
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// Serialized under "cameras" and, unlike FindEventsRequest, has no channel-filter
        /// alternative.
        /// </summary>
        [JsonProperty("cameras", DefaultValueHandling = DefaultValueHandling.Include)]
        public IReadOnlyList<string> Markers { get; set; }
        
        [JsonProperty("descending", DefaultValueHandling = DefaultValueHandling.Include)]
        public bool? OrderByDescending { get; set; }
        
        [JsonProperty("count", DefaultValueHandling = DefaultValueHandling.Include)]
        public int? Count { get; set; }

        [JsonProperty("filters", DefaultValueHandling = DefaultValueHandling.Include)]
        public NumberRecognitionFilters Filters { get; set; }
    }

    /// <summary>
    /// The class represents the request body of the versioned method <see cref="IAnalyticsService.GetWagonEvents"/>
    /// </summary>
    public class GetWagonEventsRequest: VersionedRequest
    {
        [JsonProperty("events")]
        public IReadOnlyList<string> Events { get; set; }
        
        /// <summary>
        /// Nullable, so leaving it unset sends null rather than false.
        /// </summary>
        [JsonProperty("withImages")]
        public bool? WithImages { get; set; }
    }
    
    /// <summary>
    /// The result of the versioned method <see cref="IAnalyticsService.GetWagonEvents"/>
    /// </summary>
    public class GetWagonEventsResponse
    {
        [JsonProperty("events")]
        public IReadOnlyList<WagonNumberRecognizedEvent> Events { get; set; }
    }
    
    /// <summary>
    /// The result of the non-versioned method <see cref="IAnalyticsService.FindWagonEvents"/>
    /// </summary>
    public class FindWagonEventsResponse
    {
        [JsonProperty("events")]
        public IReadOnlyList<string> Events { get; set; }
    }


    /// <summary>
    /// The class represents the request body for versioned method <see cref="IAnalyticsService.ModifyWagonEvent"/>
    /// </summary>
    public class ModifyWagonEventRequest: VersionedRequest
    {
        [JsonProperty("event")]
        public string Event { get; set; }
        
        /// <summary>
        /// Include handling writes "modify": null when Modify is not set, rather than leaving the
        /// key out.
        /// </summary>
        [JsonProperty("modify", DefaultValueHandling = DefaultValueHandling.Include)]
        public ModifyNumberEvent Modify { get; set; }
    }
}
