/*
 * Request for class-counting notify events by id, with an images flag. Both can be set, and Events
 * is null until assigned.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core
{
	public class GetClassCountingNotifyEventsRequest : AuthorizedRequest
    {
        public IReadOnlyList<Guid> Events { get; set; }
        public bool WithImages { get; set; }

        public GetClassCountingNotifyEventsRequest([NotNull] AuthorizedUser user)
            : base(user)
        {
        }
    }
}
