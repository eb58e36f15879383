/*
 * A time range plus per-channel filters for an events query; ChannelFilters stays null until it is
 * assigned.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK.Types
{
    public class EventsRequestFilter
    {

        public DateTime DateTimeFrom { get; set; }

        public DateTime DateTimeTo { get; set; }

        public List<ChannelFilter> ChannelFilters { get; set; }
    }
}
