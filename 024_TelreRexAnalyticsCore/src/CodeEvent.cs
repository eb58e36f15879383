/*
 * Request objects for reading, searching and editing code events, each bound to an authorized user
 * through the base constructor. Get names events by Guid and sets an image flag. Find has an
 * optional time range, channels, order, count and a string include/exclude rule. Modify names one
 * event and its new text.
 */
namespace TelreRex.Analytics.Core
{
    using System;
    using System.Collections.Generic;

    public class GetCodeEventsRequest : AuthorizedRequest
    {
        public IReadOnlyList<Guid> Events { get; set; }

        public bool WithImages { get; set; }

        public GetCodeEventsRequest(AuthorizedUser user) : base(user)
        {
        }
    }

    public class FindCodeEventsRequest : AuthorizedRequest
    {
        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        public IReadOnlyList<ChannelMarker> Channels { get; set; }

        public bool? OrderByDescending { get; set; }

        public int? Count { get; set; }

        public IncludeExcludeRule<string> Filters { get; set; }

        public FindCodeEventsRequest(AuthorizedUser user) : base(user)
        {
        }
    }

    public class ModifyCodeEventRequest : AuthorizedRequest
    {
        public Guid Event { get; set; }

        public string NewText { get; set; }

        public ModifyCodeEventRequest(AuthorizedUser user) : base(user)
        {
        }
    }
}
