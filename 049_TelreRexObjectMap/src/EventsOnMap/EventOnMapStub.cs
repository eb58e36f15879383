/*
 * Takes the same shape as AnalyticsEventOnMap but carries no marking, standing in for an event
 * that has no markers of its own.
 */
namespace TelreRex.ObjectMap.EventsOnMap;

using System;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;

public class EventOnMapStub : NotifyObject, IObjectOnMapEvent, IUniqueMarked, IMarked
{
    public AnalyticsEventViewModel OriginalEvent
    {
        get;
    }

    public DateTime Timestamp
    {
        get;
    }

    public Marker Marker
    {
        get;
    }

    public Marker UniqueMarker
    {
        get;
    }

    public EventOnMapStub(AnalyticsEventViewModel serverEvent)
    {
        OriginalEvent = serverEvent;
        Timestamp = serverEvent.Timestamp;
        // The chained assignment gives UniqueMarker Marker.Empty first and then copies that same
        // value into Marker.
        Marker = (UniqueMarker = Marker.Empty);
    }
}
