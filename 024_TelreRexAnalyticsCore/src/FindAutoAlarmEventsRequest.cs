/*
 * Query for plate alarm events. The time range, condition ids, car ids, sort order and count are
 * all optional and stay null until set. The constructor takes only the user.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core
{
    public class FindAutoAlarmEventsRequest : AuthorizedRequest
    {
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public IReadOnlyList<Guid> ConditionsIds { get; set; }
        public IReadOnlyList<Guid> AutoIds { get; set; }
        public bool? OrderByDescending { get; set; }
        public int? Count { get; set; }

        public FindAutoAlarmEventsRequest([NotNull] AuthorizedUser user)
            : base(user)
        {
        }
    }
}
