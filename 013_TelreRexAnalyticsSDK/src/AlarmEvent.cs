/*
 * Defines the JSON shapes of alarm records, with Newtonsoft attributes fixing each wire key.
 * AlarmEvent holds the shared id, timestamp and the AnalyticsEvent that caused the alarm. Each
 * concrete subclass reports a constant event_type string through the abstract EventType getter.
 * The code, QR-verification and auto-alarm subclasses add their own payload. The class-counting
 * types instead derive from AnalyticsEvent and are told apart by the Event string their
 * constructors set.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    public abstract class AlarmEvent
    {
        /// <summary>
        /// The EventType attribute below reads this constant, so changing it renames the wire key
        /// for every alarm subclass at once.
        /// </summary>
        public const string EventTypeJsonPropertyName = "event_type";

        /// <summary>
        /// Getter-only and abstract: each subclass returns its own EventTypeName, so the value
        /// follows the concrete type and is not set from JSON being read.
        /// </summary>
        [JsonProperty(EventTypeJsonPropertyName)]
        public abstract string EventType { get; }

        [JsonProperty("id")]
        public string ID { get; set; }

        [JsonProperty("timestamp")]
        public DateTime Timestamp { get; set; }

        [JsonProperty("cause_event")]
        public AnalyticsEvent CauseEvent { get; set; }
    }

    public class CodeAlarmEvent : AlarmEvent
    {
        public const string EventTypeName = "code";

        [JsonProperty("condition")]
        public AlarmConditionDescription CodeAlarmCondition { get; set; }

        [JsonProperty("alarm_code")]
        public AlarmCode AlarmCode { get; set; }

        [JsonProperty("codes_groups")]
        public IReadOnlyList<string> TriggeredCodesGroups { get; set; }

        [JsonProperty("channels_groups")]
        public IReadOnlyList<string> TriggeredChannelsGroups { get; set; }

        public override string EventType => EventTypeName;
    }

    public class QrVerificationAlarmEvent : AlarmEvent
    {
        public const string EventTypeName = "qrverification";

        [JsonProperty("verification_data")]
        public QrVerificationData QrVerificationData { get; set; }
        
        [JsonProperty("verification_status")]
        public QrVerificationStatus QrVerificationStatus { get; set; }

        public override string EventType => EventTypeName;
    }

    /// <summary>
    /// Derives from AnalyticsEvent, not AlarmEvent, so none of AlarmEvent's members apply here; the
    /// High and Low subclasses differ only by the Event string set in their constructors.
    /// </summary>
    public abstract class ClassCountingAlarmEvent : AnalyticsEvent
    {
        [JsonProperty("value")]
        public int Value { get; set; }

        [JsonProperty("condition_value")]
        public int ConditionValue { get; set; }

        [JsonProperty("tracking_time")]
        public TimeSpan TrackingTime { get; set; }

        [JsonProperty("notify_events")]
        public List<string> NotifyEvents { get; set; }

        [JsonProperty("condition_id")]
        public string ConditionId { get; set; }
    }

    public class ClassCountingHighAlarmEvent : ClassCountingAlarmEvent
    {
        public ClassCountingHighAlarmEvent()
        {
            Event = "ClassCountingHighAlarmEvent";
        }
    }

    public class ClassCountingLowAlarmEvent : ClassCountingAlarmEvent
    {
        public ClassCountingLowAlarmEvent()
        {
            Event = "ClassCountingLowAlarmEvent";
        }
    }

    /// <summary>
    /// Adds no payload, so its JSON holds only event_type "unknown" plus the base id, timestamp and
    /// cause_event.
    /// </summary>
    public class UnknownAlarmEvent : AlarmEvent
    {
        public const string EventTypeName = "unknown";

        public override string EventType => EventTypeName;
    }

    public class AutoAlarmEvent : AlarmEvent
    {
        public const string EventTypeName = "auto_alarm";

        /// <summary>
        /// Uses the same "condition" and "channels_groups" keys as CodeAlarmEvent, so only
        /// event_type tells the two payloads apart.
        /// </summary>
        [JsonProperty("condition")]
        public AlarmConditionDescription AutoAlarmCondition { get; set; }
        
        [JsonProperty("alarm_auto")]
        public GetCarProperties AlarmAuto { get; set; }
        
        [JsonProperty("auto_groups")]
        public IReadOnlyList<string> TriggeredAutoGroups { get; set; }

        [JsonProperty("channels_groups")]
        public IReadOnlyList<string> TriggeredChannelsGroups { get; set; }
        
        public override string EventType => EventTypeName;
    }
}
