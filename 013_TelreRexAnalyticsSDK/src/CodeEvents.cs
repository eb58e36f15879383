/*
 * Request and response bodies for code-recognition and QR-verification events, serialized with
 * Newtonsoft.Json under the keys in the attributes. Find requests filter by time, cameras, states
 * and filters and get back a list of strings; Get requests derive from VersionedRequest, send such
 * a list under "events" and receive full event objects. Code and QR variants share base classes
 * wherever their bodies match.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    /// <summary>
    /// Each member carries DefaultValueHandling.Include, which overrides the serializer's
    /// default-value setting, so a value equal to its type's default is not dropped on that
    /// account.
    /// </summary>
    public abstract class FindCodeEventsRequestBase
    {
        [JsonProperty("start", DefaultValueHandling = DefaultValueHandling.Include)]
        public DateTime? StartTime { get; set; }
        
        [JsonProperty("end", DefaultValueHandling = DefaultValueHandling.Include)]
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// The C# name Markers is sent under the JSON key "cameras".
        /// </summary>
        [JsonProperty("cameras", DefaultValueHandling = DefaultValueHandling.Include)]
        public IReadOnlyList<string> Markers { get; set; }
        
        [JsonProperty("descending", DefaultValueHandling = DefaultValueHandling.Include)]
        public bool? OrderByDescending { get; set; }
        
        /// <summary>
        /// States is an IncludeExcludeRule over CodeRecognitionState, while Filters uses the same
        /// rule type over plain strings.
        /// </summary>
        [JsonProperty("states", DefaultValueHandling = DefaultValueHandling.Include)]
        public IncludeExcludeRule<CodeRecognitionState> States { get; set; }

        [JsonProperty("count", DefaultValueHandling = DefaultValueHandling.Include)]
        public int? Count { get; set; }

        [JsonProperty("filters", DefaultValueHandling = DefaultValueHandling.Include)]
        public IncludeExcludeRule<string> Filters { get; set; }
    }
    
    /// <summary>
    /// Empty subclasses, so the code and QR find bodies serialize identically and differ only in C#
    /// type.
    /// </summary>
    public class FindCodeEventsRequest : FindCodeEventsRequestBase
    {
        
    }
    
    public class FindQrVerificationEventsRequest : FindCodeEventsRequestBase
    {
        
    }

    /// <summary>
    /// Unlike the find base, these members have no DefaultValueHandling override, so the serializer
    /// settings alone decide whether a default value is written.
    /// </summary>
    public abstract class GetCodeEventsRequestBase: VersionedRequest
    {
        [JsonProperty("events")]
        public IReadOnlyList<string> Events { get; set; }
        
        [JsonProperty("withImages")]
        public bool? WithImages { get; set; }
    }
    
    public class GetCodeEventsRequest : GetCodeEventsRequestBase
    {
        
    }

    public class GetQrVerificationEventsRequest: GetCodeEventsRequestBase
    {
        
    }

    /// <summary>
    /// The class represents the request body of the versioned method <see cref="IAnalyticsService.GetClassCountingNotifyEvents"/>
    /// </summary>
    public class GetClassCountingNotifyEventsRequest: VersionedRequest
    {
        [JsonProperty("events")]
        public IReadOnlyList<string> Events { get; set; }
        
        [JsonProperty("withImages")]
        public bool? WithImages { get; set; }
    }
    
    /// <summary>
    /// The class represents the request body of the versioned method <see cref="IAnalyticsService.GetClassCountingAlarmEvents"/>
    /// </summary>
    public class GetClassCountingAlarmEventsRequest
    {
        /// <summary>
        /// Only the event list is sent, with no withImages flag and no VersionedRequest base,
        /// unlike the notify request above.
        /// </summary>
        [JsonProperty("events")]
        public IReadOnlyList<string> Events { get; set; }
    }

    /// <summary>
    /// The result of the versioned method <see cref="IAnalyticsService.GetCodeEvents"/>
    /// </summary>
    public class GetCodeEventsResponse
    {
        [JsonProperty("events")]
        public IReadOnlyList<CodeRecognizedEvent> Events { get; set; }
    }

    public class GetQrVerificationEventsResponse
    {
        [JsonProperty("events")]
        public IReadOnlyList<QrVerificationEvent> Events { get; set; }
    }

    /// <summary>
    /// The result of the non-versioned method <see cref="IAnalyticsService.FindCodeEvents"/>
    /// </summary>
    public class FindCodeEventsResponse
    {
        [JsonProperty("events")]
        public IReadOnlyList<string> Events { get; set; }
    }

    /// <summary>
    /// The class represents the request body for non-versioned method <see cref="IAnalyticsService.ModifyCodeEvent"/>
    /// </summary>
    public class ModifyCodeEventRequest
    {
        [JsonProperty("event")]
        public string Event { get; set; }
        
        /// <summary>
        /// Only NewText is exempt from a serializer setting that drops default values; Event has no
        /// such override.
        /// </summary>
        [JsonProperty("newText", DefaultValueHandling = DefaultValueHandling.Include)]
        public string NewText { get; set; }
    }
    
    /// <summary>
    /// Has the same two keys as ModifyCodeEventRequest but is declared separately, so a change to
    /// one shape must be repeated in the other.
    /// </summary>
    public class ModifyQrVerificationEventRequest
    {
        [JsonProperty("event")]
        public string Event { get; set; }
        
        [JsonProperty("newText", DefaultValueHandling = DefaultValueHandling.Include)]
        public string NewText { get; set; }
    }
}
