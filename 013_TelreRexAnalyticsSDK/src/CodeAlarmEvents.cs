using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    /// <summary>
    /// Shared versioned body for the code, QR-verification and auto alarm fetch requests; the
    /// derived classes add no members.
    /// </summary>
    public abstract class GetAlarmEventsRequestBase: VersionedRequest
    {
        [JsonProperty("events")]
        public IReadOnlyList<string> Events { get; set; }
        
        [JsonProperty("withImages")]
        public bool? WithImages { get; set; }
    }
    
    /// <summary>
    /// The class represents the request body for versioned method <see cref="IAnalyticsService.GetCodeAlarmEvents"/>
    /// </summary>
    public class GetCodeAlarmEventsRequest : GetAlarmEventsRequestBase
    {
        
    }
    
    /// <summary>
    /// The class represents the request body for either versioned method <see cref="IAnalyticsService.GetQrVerificationAlarmEvents"/>
    /// </summary>
    public class GetQrVerificationAlarmEventsRequest : GetAlarmEventsRequestBase
    {
        
    }

    /// <summary>
    /// The class represents the request body for either versioned method <see cref="IAnalyticsService.GetAutoAlarmEvents"/>
    /// </summary>
    public class GetAutoAlarmEventsRequest : GetAlarmEventsRequestBase
    {
        
    }

    /// <summary>
    /// The result of the versioned method <see cref="IAnalyticsService.GetCodeAlarmEvents"/>
    /// </summary>
    public class GetCodeAlarmEventsResponse
    {
        [JsonProperty("events")]
        public IReadOnlyList<CodeAlarmEvent> Events { get; set; }
    }

    /// <summary>
    /// The result of the versioned method <see cref="IAnalyticsService.GetQrVerificationAlarmEvents"/>
    /// </summary>
    public class GetQrVerificationAlarmEventsResponse
    {
        [JsonProperty("events")]
        public IReadOnlyList<QrVerificationAlarmEvent> Events { get; set; }
    }
    
    /// <summary>
    /// The result of the versioned method <see cref="IAnalyticsService.GetClassCountingNotifyEvents"/>
    /// </summary>
    public class GetClassCountingNotifyEventsResponse
    {
        [JsonProperty("events")]
        public IReadOnlyList<ClassCountingNotifyEvent> Events { get; set; }
    }
    
    /// <summary>
    /// The result of the versioned method <see cref="IAnalyticsService.GetClassCountingAlarmEvents"/>
    /// </summary>
    public class GetClassCountingAlarmEventsResponse
    {
        [JsonProperty("events")]
        public IReadOnlyList<ClassCountingAlarmEvent> Events { get; set; }
    }

    /// <summary>
    /// Shared search body for code and QR-verification alarms; it has no camera list and filters by
    /// condition and code identifiers.
    /// </summary>
    public abstract class FindCodeAlarmEventsRequestBase
    {
        [JsonProperty("start", DefaultValueHandling = DefaultValueHandling.Include)]
        public DateTime? StartTime { get; set; }
        
        [JsonProperty("end", DefaultValueHandling = DefaultValueHandling.Include)]
        public DateTime? EndTime { get; set; }

        [JsonProperty("descending", DefaultValueHandling = DefaultValueHandling.Include)]
        public bool? OrderByDescending { get; set; }

        [JsonProperty("count", DefaultValueHandling = DefaultValueHandling.Include)]
        public int? Count { get; set; }
        
        /// <summary>
        /// The JSON key is singular "conditionId" although the value is a list of identifiers.
        /// </summary>
        [JsonProperty("conditionId", DefaultValueHandling = DefaultValueHandling.Include)]
        public IReadOnlyList<string> ConditionsIds { get; set; }
        
        /// <summary>
        /// The JSON key is singular "codeId" although it carries a list; null is still sent as
        /// null.
        /// </summary>
        [JsonProperty("codeId", DefaultValueHandling = DefaultValueHandling.Include)]
        public IReadOnlyList<string> CodesIds { get; set; }
    }

    /// <summary>
    /// The class represents the request body of the non-versioned method <see cref="IAnalyticsService.FindCodeAlarmEvents"/>
    /// </summary>
    public class FindCodeAlarmEventsRequest : FindCodeAlarmEventsRequestBase
    {
        
    }

    /// <summary>
    /// The class represents the request body of the non-versioned method <see cref="IAnalyticsService.FindQrVerificationAlarmEvents"/>
    /// </summary>
    public class FindQrVerificationAlarmEventsRequest : FindCodeAlarmEventsRequestBase
    {
        
    }
    
    /// <summary>
    /// The class represents the request body of the non-versioned method <see cref="IAnalyticsService.FindClassCountingAlarmEvents"/>
    /// </summary>
    public class FindClassCountingAlarmEventsRequest
    {
        [JsonProperty("start", DefaultValueHandling = DefaultValueHandling.Include)]
        public DateTime? StartTime { get; set; }
        
        [JsonProperty("end", DefaultValueHandling = DefaultValueHandling.Include)]
        public DateTime? EndTime { get; set; }

        [JsonProperty("descending", DefaultValueHandling = DefaultValueHandling.Include)]
        public bool? OrderByDescending { get; set; }

        [JsonProperty("count", DefaultValueHandling = DefaultValueHandling.Include)]
        public int? Count { get; set; }
        
        [JsonProperty("conditionId", DefaultValueHandling = DefaultValueHandling.Include)]
        public IReadOnlyList<string> ConditionsIds { get; set; }
    }

    /// <summary>
    /// The result of the non-versioned method <see cref="IAnalyticsService.FindCodeAlarmEvents"/>
    /// </summary>
    public class FindAlarmEventsResponse
    {
        [JsonProperty("events")]
        public IReadOnlyList<string> Events { get; set; }
    }

    public abstract class FindCodeAlarmEventsByCauseEventsRequestBase
    {
        [JsonProperty("start", DefaultValueHandling = DefaultValueHandling.Include)]
        public DateTime? StartTime { get; set; }
        
        [JsonProperty("end", DefaultValueHandling = DefaultValueHandling.Include)]
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// Uses the snake_case key "cause_events", unlike the camelCase keys elsewhere, and has no
        /// Include handling, so null follows the serializer's default setting.
        /// </summary>
        [JsonProperty("cause_events")]
        public IReadOnlyList<string> CauseEventsIds { get; set; }
    }

    /// <summary>
    /// The class represents the request body of the versioned method <see cref="IAnalyticsService.FindCodeAlarmEventsByCauseEvents"/>
    /// </summary>
    public class FindCodeAlarmEventsByCauseEventsRequest : FindCodeAlarmEventsByCauseEventsRequestBase
    {
        
    }
    
    /// <summary>
    /// The class represents the request body of the versioned method <see cref="IAnalyticsService.FindQrVerificationAlarmEventsByCauseEvents"/>
    /// </summary>
    public class FindQrVerificationAlarmEventsByCauseEventsRequest : FindCodeAlarmEventsByCauseEventsRequestBase
    {
        
    }

    /// <summary>
    /// The result of the non-versioned method <see cref="IAnalyticsService.FindPassageExceededEvents"/>
    /// </summary>
    public class GetPassageExceededEventsResponse
    {
        [JsonProperty("traceIds")]
        public IReadOnlyList<string> TraceIds { get; set; }
    }
}
