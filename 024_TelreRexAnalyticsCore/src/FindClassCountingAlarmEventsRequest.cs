/*
 * Query for class-counting alarm events. The time range, condition ids, sort order and count are
 * optional and stay null until assigned after construction.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core
{
    public class FindClassCountingAlarmEventsRequest : AuthorizedRequest
    {
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public IReadOnlyList<Guid> ConditionsIds { get; set; }
        public bool? OrderByDescending { get; set; }
        public int? Count { get; set; }

        public FindClassCountingAlarmEventsRequest([NotNull] AuthorizedUser user)
            : base(user)
        {
        }
    }
}
