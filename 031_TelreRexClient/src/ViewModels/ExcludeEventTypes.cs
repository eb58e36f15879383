/*
 * Filters analytics events by exact runtime type, so a RealtimeHeatmapEvent is rejected but a
 * subclass of it is not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels;

public static class ExcludeEventTypes
{
    public static bool IsNotAccepted(AnalyticsEvent ev)
    {
        return EventTypes.Contains(ev.GetType());
    }

    private static readonly IReadOnlyList<Type> EventTypes =
    [
        typeof(RealtimeHeatmapEvent)
    ];
}
