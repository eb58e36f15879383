/*
 * JSON contracts for checkpoint sessions: a request that lists session ids, a search by channels,
 * time range and status, session records that hold per-person events, and service events marking a
 * session's start, the change of one event, and its end. Each event and session class assigns the
 * inherited Event property a fixed name in its constructor, so serialized messages can be told
 * apart by that value. PersonCheckpointEvent is the shared payload, used by sessions, start events
 * and modify events.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK
{
    public class CheckPointSessionsRequest
    {
        [JsonProperty("sessions")]
        public IReadOnlyList<string> Sessions { get; set; }
    }

    /// <summary>
    /// Adds no members, so it serializes exactly like its base, as a "sessions" list of id strings.
    /// </summary>
    public class GetPersonCheckpointSessionsRequest : CheckPointSessionsRequest
    {
  
    }

    public class GetPersonCheckpointsSessionsResponse
    {
        [JsonProperty("sessions")]
        public IReadOnlyList<PersonCheckpointSession> Sessions { get; set; }
    }

    public class FindPersonCheckpointsSessionsRequest
    {
        [JsonProperty("channel")]
        public IReadOnlyList<string> Channels { get; set; }  //маркер камеры

        [JsonProperty("start_time")]
        public DateTime StartTime { get; set; }

        [JsonProperty("end_time")]
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Defaults to SessionStatus.All, which stays in place when the caller does not set it or
        /// when the JSON has no "session_status" key.
        /// </summary>
        [JsonProperty("session_status")]
        public SessionStatus SessionStatus { get; set; } = SessionStatus.All;
    }

    /// <summary>
    /// Unlike GetPersonCheckpointsSessionsResponse, this carries only session id strings under
    /// "sessions", the same shape that GetPersonCheckpointSessionsRequest sends.
    /// </summary>
    public class FindPersonCheckpointsSessionsResponse : CheckPointSessionsRequest
    {
    }

    public class PersonCheckpointSession : AnalyticsEvent
    {
        [JsonProperty("start_time")]
        public DateTime StartTime { get; set; }

        [JsonProperty("end_time")]
        public DateTime EndTime { get; set; }

        [JsonProperty("processed")]
        public bool Processed { get; set; }

        [JsonProperty("events")]
        public IReadOnlyList<PersonCheckpointEvent> Events { get; set; }

        /// <summary>
        /// Sets the name as a literal, while the service events below keep their names in an
        /// EventName constant.
        /// </summary>
        public PersonCheckpointSession()
        {
            Event = "CheckpointSessionEvent";
        }
    }

    public class PersonCheckpointEventBase : ServiceEvent
    {
        public PersonCheckpointEventBase()
        {

        }
    }

    public class StartPersonCheckpointSessionEvent : PersonCheckpointEventBase
    {
        /// <summary>
        /// Being const, this name can be compared against an incoming Event value without creating
        /// an instance.
        /// </summary>
        public const string EventName = "start_checkpoint_session";

        [JsonProperty("start_time")]
        public DateTime StartTime { get; set; }

        [JsonProperty("end_time")]
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Left out of the JSON when null, because the default value of a string is null.
        /// </summary>
        [JsonProperty("channel_uuid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ChannelUuid { get; set; }

        [JsonProperty("events")]
        public IReadOnlyList<PersonCheckpointEvent> Events { get; set; }

        public StartPersonCheckpointSessionEvent()
        {
            Event = EventName;
        }
    }

    public class ModifyPersonCheckpointEvent : PersonCheckpointEventBase
    {
        public const string EventName = "modify_person_checkpoint_event";

        /// <summary>
        /// Carries the whole updated event rather than only the fields that changed.
        /// </summary>
        [JsonProperty("updatedEvent")]
        public PersonCheckpointEvent UpdatedEvent { get; set; }

        public ModifyPersonCheckpointEvent()
        {
            Event = EventName;
        }
    }

    public class EndPersonCheckpointSessionEvent : PersonCheckpointEventBase
    {
        public const string EventName = "end_checkpoint_session";
        /// <summary>
        /// This event carries no data of its own beyond the inherited members.
        /// </summary>
        public EndPersonCheckpointSessionEvent()
        {
            Event = EventName;
        }
    }

    public class PersonCheckpointEvent
    {
        [JsonProperty("id")]
        public string ID { get; set; }

        [JsonProperty("trace_id")]
        public string TraceId { get; set; }

        [JsonProperty("person_id")]
        public string PersonId { get; set; }  //Guid

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("reason")]
        public AbsenceReason AbsenceReason { get; set; }

        [JsonProperty("last_change")]
        public DateTime LastDateChange { get; set; }

        [JsonProperty("recognition_time")]
        public DateTime RecognitionTime { get; set; }

        /// <summary>
        /// Starts as false, so a newly built event counts as unprocessed until it is explicitly
        /// set.
        /// </summary>
        [JsonProperty("processed")]
        public bool Processed { get; set; } = false;
    }

    /// <summary>
    /// Holds the editable parts of a checkpoint event: its description, its absence reason, and the
    /// time of the change.
    /// </summary>
    public class ModifyPersonCheckpointRequest
    {
        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("reason")]
        public AbsenceReason AbsenceReason { get; set; }

        [JsonProperty("change_time")]
        public DateTime ChangeTime { get; set; }

    }
}
