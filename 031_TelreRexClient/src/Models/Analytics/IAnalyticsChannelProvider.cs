using System.Collections.ObjectModel;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.Models.Analytics;

/// <summary>
/// What one consumer (a widget, a cell, a feed) follows of the analytics: channels, conditions,
/// event and object types (AnalyticsChannelProvider); an event subscription is made from it.
/// </summary>
public interface IAnalyticsChannelProvider : IDisposable
{
    ReadOnlyObservableCollection<TrackedAnalyticsChannel> AnalyticsChannels { get; }

    ReadOnlyObservableCollection<Type> EventTypes { get; }

    ReadOnlyObservableCollection<Type> EventCamerasTypes { get; }

    ReadOnlyObservableCollection<Type> ObjectTypes { get; }

    ReadOnlyObservableCollection<TrackedAnalyticsCondition> AnalyticsConditions { get; }

    void Track(Marker channelMarker, string name = "No name");

    void Untrack(Marker channelMarker);

    void TrackCondition(TrackedAnalyticsCondition condition);

    void UntrackCondition(TrackedAnalyticsCondition condition);

    void UntrackAllConditions();

    void Track(Type eventType, SourceTypeAnalytics sourceType);

    void Untrack(Type eventType, SourceTypeAnalytics sourceType);

    void UntrackAll();

    void UntrackEventsAll();
}
