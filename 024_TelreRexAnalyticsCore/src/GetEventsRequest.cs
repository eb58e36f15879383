/*
 * Requests for basic analytics events: fetch by an ID list with an image flag, or find by optional
 * time range, channels, count, order and a filter. The filter wraps an include/exclude rule whose
 * items are Type objects.
 */
namespace TelreRex.Analytics.Core
{
    using System;
    using System.Collections.Generic;

    public class GetBasicEventsRequest : AuthorizedRequest
    {
        public IReadOnlyList<Guid> EventIds { get; set; }

        public bool WithImages { get; set; }

        public GetBasicEventsRequest(AuthorizedUser user) : base(user)
        {
        }
    }

    public class FindEventsFilter
    {
        public IncludeExcludeRule<Type> EventTypes { get; set; }
    }

    public class FindEventsRequest : AuthorizedRequest
    {
        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        public IReadOnlyList<ChannelMarker> Channels { get; set; }

        public FindEventsFilter Filters { get; set; }

        public int? Count { get; set; }

        public bool? OrderByDescending { get; set; }

        public FindEventsRequest(AuthorizedUser user) : base(user)
        {
        }
    }
}
