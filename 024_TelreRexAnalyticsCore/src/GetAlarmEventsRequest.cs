/*
 * Request for alarm events by id, optionally with images. Both values are fixed at construction.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core
{
	public class GetAlarmEventsRequest : AuthorizedRequest
	{
		public IReadOnlyList<Guid> Events { get; }
        public bool WithImages { get; }

        public GetAlarmEventsRequest([NotNull] AuthorizedUser user, IReadOnlyList<Guid> events, bool withImages)
            : base(user)
        {
            // A null list is replaced by an empty array.
            Events = events ?? Array.Empty<Guid>();
            WithImages = withImages;
        }
	}
}
