/*
 * Extension helpers for EventsStreamFilter: IsEmpty reports whether the filter requests anything
 * at all, and AsString renders part of it as indented multi-line text for logging.
 */
using System.Text;
using TelreRex.Analytics.SDK;

namespace TelreRex.AnalyticsServer;

public static class EventStreamFilterEx
{
    /// <summary>
    /// True only when there are no channel filters, no condition IDs and no gesture condition IDs,
    /// and the parking, code alarm, auto alarm and include-test flags are all off.
    /// </summary>
    public static bool IsEmpty(this EventsStreamFilter filter)
    {
        if (filter.ChannelFilters.Count > 0) return false;
        if (filter.ServiceEventsFilter.Parking) return false;
        if (filter.AlarmEvents.CodeAlarmEvents || filter.AlarmEvents.AutoAlarmEvents) return false;
        if (filter.EventPropertiesFilter.IncludeTest) return false;
        if (filter.ConditionsFilter.ConditionsIds.Count > 0) return false;
        if (filter.CompoundEventsFilter.GestureConditionsIds.Count > 0) return false;
        
        return true;
    }
    
    public static string AsString(this EventsStreamFilter filter)
    {
        var builder = new StringBuilder();
        builder.AppendLine("Filter:");
        // Only channels with their event types and the condition IDs are printed; the other filter
        // parts do not appear.
        foreach (var channelFilter in filter.ChannelFilters)
        {
            builder.AppendLine($"    Channel: {channelFilter.ChannelID}");
            builder.AppendLine($"        Events:");
            foreach (var channelFilterEvent in channelFilter.Events)
            {
                builder.AppendLine($"            {channelFilterEvent.EventType}");
            }
        }

        // The Conditions header is written only when at least one ID follows it.
        if (filter.ConditionsFilter.ConditionsIds.Any())
        {
            builder.AppendLine($"    Conditions:");
        }
        foreach (var conditionsId in filter.ConditionsFilter.ConditionsIds)
        {
            builder.AppendLine($"        ConditionId: {conditionsId}");
        }
        
        return builder.ToString();
    }
}
