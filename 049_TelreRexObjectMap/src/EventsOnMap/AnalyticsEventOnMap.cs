/*
 * Pairs an analytics event view model with two markers, for showing that event on a map, and keeps
 * a copy of the event's timestamp.
 */
namespace TelreRex.ObjectMap.EventsOnMap;

using System;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;

public class AnalyticsEventOnMap : NotifyObject, IObjectOnMapEvent, IUniqueMarked, IMarked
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

    public AnalyticsEventOnMap(AnalyticsEventViewModel analyticsEvent, Marker marker, Marker uniqueMarker)
    {
        OriginalEvent = analyticsEvent;
        // Read once from the event, so a null analyticsEvent throws a NullReferenceException here;
        // the markers are stored as given, without null checks.
        Timestamp = analyticsEvent.Timestamp;
        Marker = marker;
        UniqueMarker = uniqueMarker;
    }
}
