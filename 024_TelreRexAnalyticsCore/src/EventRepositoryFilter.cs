/*
 * Holds the criteria for an event query: channel, time bounds and event types, each optional.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core;

public class EventRepositoryFilter
{
    public ChannelMarker? Channel {get;set;}

    public DateTime? From {get;set;}

    public DateTime? To {get;set;}

    public IReadOnlyList<Type>? EventTypes {get;set;}
}
