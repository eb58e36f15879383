/*
 * Request for class-counting alarm events by id. The id list stays null until assigned.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core
{
    public class GetClassCountingAlarmEventsRequest : AuthorizedRequest
    {
        public IReadOnlyList<Guid> Events { get; set; }

        public GetClassCountingAlarmEventsRequest([NotNull] AuthorizedUser user)
            : base(user)
        {
        }
    }
}
