/*
 * Immutable JSON models for a checkpoint schedule: a channel, the person groups it covers, a daily
 * time window, the days it applies, a linked automation id and a deleted flag. Values are set only
 * through the constructors, since the properties are get-only. The response type adds the
 * server-side Id on top of the same fields.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK
{
    public class CheckpointScheduleRequest
    {
        /// <summary>
        /// Stores every value as given, with no checks, so an end time earlier than the start time
        /// is kept unchanged.
        /// </summary>
        public CheckpointScheduleRequest(string channel, IReadOnlyList<string> personGroups, TimeSpan startTime, TimeSpan endTime, DaysOfWeek daysOfWeek, int automationId, bool isDeleted)
        {
            Channel = channel;
            PersonGroups = personGroups;
            StartTime = startTime;
            EndTime = endTime;
            DaysOfWeek = daysOfWeek;
            AutomationId = automationId;
            IsDeleted = isDeleted;
        }

        /// <summary>
        /// A schedule as the client sends it: no automation and not deleted.
        /// </summary>
        public CheckpointScheduleRequest(string channel, IReadOnlyList<string> personGroups, TimeSpan startTime, TimeSpan endTime, DaysOfWeek daysOfWeek)
            : this(channel, personGroups, startTime, endTime, daysOfWeek, 0, false)
        {
        }

        [JsonProperty("channel")]
        public string Channel { get; }

        [JsonProperty("person_groups")]
        public IReadOnlyList<string> PersonGroups { get; }

        [JsonProperty("start_time")]
        public TimeSpan StartTime { get; }

        [JsonProperty("end_time")]
        public TimeSpan EndTime { get; }

        [JsonProperty("days_of_week")]
        public DaysOfWeek DaysOfWeek { get; }

        /// <summary>
        /// Written as a plain integer; the short constructor leaves it at 0.
        /// </summary>
        [JsonProperty("automation")]
        public int AutomationId { get; }

        [JsonProperty("deleted")]
        public bool IsDeleted { get; }
    }

    public class CheckpointScheduleResponse : CheckpointScheduleRequest
    {
        /// <summary>
        /// The attribute on id binds the JSON "id" key to this parameter, and the remaining values
        /// go straight to the base constructor.
        /// </summary>
        public CheckpointScheduleResponse([JsonProperty("id")] string id, string channel, IReadOnlyList<string> personGroups, TimeSpan startTime, TimeSpan endTime, DaysOfWeek daysOfWeek, int automationId, bool isDeleted) 
            : base(channel, personGroups, startTime, endTime, daysOfWeek, automationId, isDeleted)
        {
            Id = id;
        }
        public string Id { get; }
    }
}
