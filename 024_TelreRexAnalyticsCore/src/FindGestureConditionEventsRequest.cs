/*
 * Query for gesture condition events by optional time range, condition ids and count. The
 * constructor takes only the user.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core;

public class FindGestureConditionEventsRequest : AuthorizedRequest
{
    public FindGestureConditionEventsRequest([NotNull] AuthorizedUser user)
        : base(user)
    {
    }

    public DateTime? StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public IReadOnlyList<Guid>? ConditionsIds { get; set; }

    public int? Count { get; set; }
}
