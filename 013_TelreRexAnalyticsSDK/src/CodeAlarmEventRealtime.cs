/*
 * Realtime alarm event of the code kind, adding the matched condition, the alarm code and the
 * triggered code groups to the base fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    public class CodeAlarmEventRealtime : AlarmEventRealtime
    {
        public const string EventTypeName = "code";
       [JsonProperty("condition")]
        public AlarmConditionDescription CodeAlarmCondition { get; set; }
       [JsonProperty("alarm_code")]
        public AlarmCode AlarmCode { get; set; }

        [JsonProperty("codes_groups")]
        public IReadOnlyList<CodesGroup> TriggeredCodesGroups { get; set; }

        /// <summary>
        /// Serialized as the event_type "code".
        /// </summary>
        public override string EventType => EventTypeName;

    }
}
