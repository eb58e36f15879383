/*
 * Links an IElementFilter to analytics event types: it lists every type offered in the events
 * filter view model and checks a single event or a list of types against the filter's IsNeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.ViewModels;

public static class EventFilterExtensions
{
        public static IReadOnlyList<Type> GetEventTypesForFilterViewModel()
        {
            // Order is good, archive-only, then ugly types; duplicates across the lists are not
            // removed.
            return KnownEventTypes.GoodEventTypes
                .Concat(KnownEventTypes.OnlyFromArchiveEventTypes).Concat(KnownEventTypes.UglyEventTypes).ToArray();
        }

        public static bool IsEventAcceptable(this IElementFilter filter, AnalyticsEvent @event)
        {
            // Uses the event's runtime type, so a derived event is matched by its own type.
            return filter.IsNeed(@event.GetType());
        }

        public static IEnumerable<Type> GetEventTypesForSearch(this IElementFilter filter,
            IEnumerable<Type> allEventTypes)
        {
            return allEventTypes.Where(filter.IsNeed);
        }
    }
