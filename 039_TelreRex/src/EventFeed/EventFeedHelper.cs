/*
 * Exposes the event and object type lists used by the event feed, read from the SDK's known-type
 * lists on each access, plus filter helpers that subtract a given list from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelreRex.Client.SDK;

namespace TelreRex.EventFeed;

public static class EventFeedHelper
{
    private static IReadOnlyList<Type> EventTypes => KnownEventTypes.GoodEventTypes;
    private static IReadOnlyList<Type> ObjectTypes => KnownObjectTypes.ClassifiedObjectTypes;
    private static IReadOnlyList<Type> AllObjectTypes => KnownObjectTypes.AllObjectTypes;
    
    
    public static IReadOnlyList<Type> GetEventTypesForEventFeed()
    {
        return EventTypes;
    }

    public static IEnumerable<Type> GetEventTypesForEventFeedFilter(IReadOnlyList<Type> eventTypes)
    {
        // Except yields distinct types not in the argument and runs lazily, so the result is
        // computed when enumerated.
        return EventTypes.Except(eventTypes);
    }

    public static IReadOnlyList<Type> GetObjectTypesForEventFeed()
    {
        return ObjectTypes;
    }

    public static IReadOnlyList<Type> GetAllObjectTypesForEventFeed()
    {
        return AllObjectTypes;
    }

    public static IEnumerable<Type> GetObjectTypesForEventFeedFilter(IReadOnlyList<Type> eventTypes)
    {
        return ObjectTypes.Except(eventTypes);
    }
}
