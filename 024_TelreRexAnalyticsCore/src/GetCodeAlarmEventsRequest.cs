/*
 * Requests for code alarm events: fetch by Guid, find by cause event IDs within an optional time
 * window, and find by filters. The first two are immutable and replace a null ID list with an
 * empty array, so their lists can be enumerated without a null check. The third has settable
 * nullable filters that stay null unless assigned.
 */
namespace TelreRex.Analytics.Core
{
    using System;
    using System.Collections.Generic;

    public class GetCodeAlarmEventsRequest : AuthorizedRequest
    {
        public IReadOnlyList<Guid> Events { get; }

        public bool WithImages { get; }

        public GetCodeAlarmEventsRequest(AuthorizedUser user, IReadOnlyList<Guid> events, bool withImages) : base(user)
        {
            // Array.Empty gives a shared zero-length array, so a null input costs no allocation.
            Events = events ?? Array.Empty<Guid>();
            WithImages = withImages;
        }
    }

    public class FindCodeAlarmEventsByCauseEventsRequest : AuthorizedRequest
    {
        public DateTime? StartTime { get; }

        public DateTime? EndTime { get; }

        public IReadOnlyList<Guid> CauseEventsIds { get; }

        /// <summary>
        /// The time bounds are stored as given, null included; only the ID list is normalized.
        /// </summary>
        public FindCodeAlarmEventsByCauseEventsRequest(AuthorizedUser user, DateTime? startTime, DateTime? endTime, IReadOnlyList<Guid> causeEventsIds) : base(user)
        {
            StartTime = startTime;
            EndTime = endTime;
            CauseEventsIds = causeEventsIds ?? Array.Empty<Guid>();
        }
    }

    public class FindCodeAlarmEventsRequest : AuthorizedRequest
    {
        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }
        
        public Guid? ConditionId { get; set; }
        
        public Guid? CodeId { get; set; }

        public bool? OrderByDescending { get; set; }

        public int? Count { get; set; }

        public FindCodeAlarmEventsRequest(AuthorizedUser user) : base(user)
        {
        }
    }
}
