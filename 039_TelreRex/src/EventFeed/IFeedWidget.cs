/*
 * Contract for the widget settings an event feed reads and writes: display limits and flags, the
 * schedule ID and the list-view mode, plus channel, event type, object type and condition lists.
 * Each list is an observable collection with a matching Set method that takes a sequence.
 * CanAddEvent is asked per event, and CreateEventsCollection builds the events collection for a
 * given count.
 */
using System.Collections.ObjectModel;
using TelreRex.Client.SDK;
using TelreRex.EventFeed.ViewModels;

namespace TelreRex.EventFeed;

public interface IFeedWidget
{
    int MaxEventCount { get; set; }

    int EventImageSize { get; set; }

    bool IsAutoAnimating { get; set; }

    bool IsClassConfidenceShown { get; set; }

    bool NeedShowAlert { get; set; }

    int MaxFaceTrackCount { get; set; }

    string ScheduleId { get; set; }

    public bool IsListViewMode { get; set; }

    double DeviceListWidth { get; set; }

    ObservableCollection<TrackedAnalyticsChannel> Channels { get; }

    ObservableCollection<Type> EventTypes { get; }

    ObservableCollection<Type> ObjectTypes { get; }

    ObservableCollection<TrackedAnalyticsCondition> Conditions { get; }

    void SetChannels(IEnumerable<TrackedAnalyticsChannel> channels);

    void SetEventTypes(IEnumerable<Type> eventTypes);

    void SetObjectTypes(IEnumerable<Type> objectTypes);

    void SetConditions(IEnumerable<TrackedAnalyticsCondition> conditions);

    bool CanAddEvent(AnalyticsEvent ev);

    EventsCollection CreateEventsCollection(int count);
}
