using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    /// <summary>
    /// The class represents the request body of the versioned method <see cref="IAnalyticsService.GetEvents"/>
    /// </summary>
    public class GetEventsRequest: VersionedRequest
    {
        [JsonProperty("events")]
        public IReadOnlyList<string> Events { get; set; }
        
        /// <summary>
        /// Non-nullable, so false is always written when unset; the other Get requests use bool?
        /// and can send null.
        /// </summary>
        [JsonProperty("withImages")]
        public bool WithImages { get; set; }
    }

    /// <summary>
    /// The result of the versioned method <see cref="IAnalyticsService.GetEvents"/>
    /// </summary>
    public class GetEventsResponse
    {
        [JsonProperty("events")]
        public IReadOnlyList<AnalyticsEvent> Events { get; set; }
    }
}
