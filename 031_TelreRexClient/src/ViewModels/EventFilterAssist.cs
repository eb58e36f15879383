/*
 * Extension helpers that block or allow types on any IElementFilter, taking either a sequence of
 * types or an event instance.
 */
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.ViewModels;

public static class EventFilterAssist
{
    public static void Block(this IElementFilter filter, IEnumerable<Type> eventTypes)
    {
        foreach (var type in eventTypes)
            filter.Block(type);
    }

    /// <summary>
    /// Uses the runtime type of ev, not the declared AnalyticsEvent type.
    /// </summary>
    public static void Block(this IElementFilter filter, AnalyticsEvent ev)
    {
        filter.Block(ev.GetType());
    }
    
    public static void Allow(this IElementFilter filter, AnalyticsEvent ev)
    {
        filter.Allow(ev.GetType());
    }
}
