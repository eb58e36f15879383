/*
 * Keeps the client's tracked analytics channels, event types, object types and conditions in
 * private observable collections. Each collection is exposed through a read-only wrapper, so
 * listeners see every change but only this class edits them. Channels are keyed by marker and
 * conditions by ID, and adds that would duplicate a key are ignored. Event types are split into
 * two lists by source type, while object types share one list whatever the source. The live
 * channel collection goes to the presentation watcher at construction, and disposing the provider
 * disposes that watcher.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using Marker = TelreRex.Client.SDK.Marker;

namespace TelreRex.Client.Models.Analytics;

public sealed class AnalyticsChannelProvider : IAnalyticsChannelProvider, IDisposable
{
    /// <summary>
    /// Owned by this provider: it receives the channel collection in the constructor and is
    /// disposed in Dispose.
    /// </summary>
    private IChannelPresentationWatcher ChannelWatcher { get; }

    /// <summary>
    /// Holds at most one channel per marker, because Track checks for the marker before adding.
    /// </summary>
    private readonly ObservableCollection<TrackedAnalyticsChannel> _analyticsChannel = [];
    /// <summary>
    /// Event types tracked with source Analytics or Both.
    /// </summary>
    private readonly ObservableCollection<Type>                    _eventTypes       = [];
    /// <summary>
    /// Event types tracked with source Archive or Both. One type can sit in this list and in
    /// _eventTypes at once.
    /// </summary>
    private readonly ObservableCollection<Type>                    _eventCamerasTypes = [];
    private readonly ObservableCollection<Type>                    _objectTypes = [];
    /// <summary>
    /// Holds clones, not the caller's instances, with at most one entry per ID.
    /// </summary>
    private readonly ObservableCollection<TrackedAnalyticsCondition> _conditions = [];

    /// <summary>
    /// The read-only views wrap the same private instances, so they reflect every later add or
    /// remove without being rebuilt.
    /// </summary>
    public ReadOnlyObservableCollection<TrackedAnalyticsChannel>   AnalyticsChannels   { get; }
    public ReadOnlyObservableCollection<Type>                      EventTypes          { get; }
    public ReadOnlyObservableCollection<Type>                      EventCamerasTypes   { get; }
    public ReadOnlyObservableCollection<Type>                      ObjectTypes         { get; }
    public ReadOnlyObservableCollection<TrackedAnalyticsCondition> AnalyticsConditions  { get; }

    public AnalyticsChannelProvider(IChannelPresentationWatcher channelWatcher)
    {
        ChannelWatcher       = channelWatcher ?? throw new ArgumentNullException(nameof(channelWatcher));
        AnalyticsChannels    = new ReadOnlyObservableCollection<TrackedAnalyticsChannel>(_analyticsChannel);
        EventTypes           = new ReadOnlyObservableCollection<Type>(_eventTypes);
        EventCamerasTypes    = new ReadOnlyObservableCollection<Type>(_eventCamerasTypes);
        ObjectTypes          = new ReadOnlyObservableCollection<Type>(_objectTypes);
        AnalyticsConditions  = new ReadOnlyObservableCollection<TrackedAnalyticsCondition>(_conditions);
        // The mutable collection is passed rather than its read-only view. The watcher is
        // therefore given the same instance that Track and Untrack change.
        ChannelWatcher.Watch(_analyticsChannel);
    }

    /// <inheritdoc />
    public void Track(Marker channelMarker, string name = "No name")
    {
        // A second Track with a known marker but a different name is ignored, so the first name is
        // kept.
        if (_analyticsChannel.All(c => c.Marker != channelMarker))
        {
            var channel = new TrackedAnalyticsChannel(channelMarker, name);
            _analyticsChannel.Add(channel);
        }
    }

    public void TrackCondition(TrackedAnalyticsCondition condition)
    {
        if (_conditions.All(c => c.ID != condition.ID))
        {
            // Matching later uses only the ID, so UntrackCondition finds this clone through any
            // instance that carries the same ID.
            TrackedAnalyticsCondition cond = (TrackedAnalyticsCondition)condition.Clone();
            _conditions.Add(cond);
        }
    }

    public void UntrackCondition(TrackedAnalyticsCondition condition)
    {
        if (condition == null)
            return;
        // Walking backward keeps RemoveAt from shifting items not yet visited, so every entry with
        // the ID is removed.
        for (int i = _conditions.Count - 1; i >= 0; i--)
        {
            if (_conditions[i].ID == condition.ID)
            {
                _conditions.RemoveAt(i);
            }
        }
    }

    public void UntrackAllConditions()
    {
        // Items are removed one at a time from the end, so each removal raises its own
        // notification instead of one Reset as Clear would.
        for (int i = _conditions.Count - 1; i >= 0; i--)
        {
            _conditions.RemoveAt(i);
        }
    }

    /// <inheritdoc />
    public void Untrack(Marker channelMarker)
    {
        // The index runs one past the checked item, so i - 1 goes from Count - 1 down to 0. An
        // empty collection skips the loop.
        for (int i = _analyticsChannel.Count; i > 0; i--)
        {
            if (_analyticsChannel[i - 1].Marker == channelMarker)
                _analyticsChannel.RemoveAt(i - 1);
        }
    }

    /// <inheritdoc />
    public void Track(Type eventType, SourceTypeAnalytics sourceType)
    {
        // IsSubclassOf is false for the base types themselves, so passing typeof(AnalyticsEvent)
        // itself throws.
        if (!eventType.IsSubclassOf(typeof(AnalyticsEvent))
            && !eventType.IsSubclassOf(typeof(ObjectClassType)))
            throw new Exception("eventType is not subclass of AnalyticsEvent or ObjectClassType");

        // Example: an AnalyticsEvent subtype tracked with Both lands in _eventTypes and
        // _eventCamerasTypes. With Archive it lands only in _eventCamerasTypes.
        if ((sourceType == SourceTypeAnalytics.Both
            || sourceType == SourceTypeAnalytics.Analytics)
            && eventType.IsSubclassOf(typeof(AnalyticsEvent))
            && !_eventTypes.Contains(eventType))
            _eventTypes.Add(eventType);

        // Object types ignore sourceType and go into their single list.
        if (eventType.IsSubclassOf(typeof(ObjectClassType))
            && !_objectTypes.Contains(eventType))
            _objectTypes.Add(eventType);

        if ((sourceType == SourceTypeAnalytics.Both
            || sourceType == SourceTypeAnalytics.Archive)
            && eventType.IsSubclassOf(typeof(AnalyticsEvent))
            && !_eventCamerasTypes.Contains(eventType))
            _eventCamerasTypes.Add(eventType);
    }

    /// <inheritdoc />
    public void Untrack(Type eventType, SourceTypeAnalytics sourceType)
    {
        if (!eventType.IsSubclassOf(typeof(AnalyticsEvent))
            && !eventType.IsSubclassOf(typeof(ObjectClassType)))
            throw new Exception("eventType is not subclass of AnalyticsEvent or ObjectClassType");

        // Remove returns false for an absent type, so untracking a type that was never tracked
        // changes nothing once the type check passes.
        if ((sourceType == SourceTypeAnalytics.Both
            || sourceType == SourceTypeAnalytics.Analytics)
            && eventType.IsSubclassOf(typeof(AnalyticsEvent)))
            _eventTypes.Remove(eventType);

        if (eventType.IsSubclassOf(typeof(ObjectClassType)))
            _objectTypes.Remove(eventType);

        if ((sourceType == SourceTypeAnalytics.Both
            || sourceType == SourceTypeAnalytics.Archive)
            && eventType.IsSubclassOf(typeof(AnalyticsEvent)))
            _eventCamerasTypes.Remove(eventType);
    }

    /// <inheritdoc />
    public void UntrackAll()
    {
        for (int i = _analyticsChannel.Count; i > 0; i--)
            _analyticsChannel.RemoveAt(i - 1);
    }

    /// <inheritdoc />
    public void UntrackEventsAll()
    {
        // Both event lists are emptied one item at a time; _objectTypes is left as it is.
        for (int i = _eventTypes.Count; i > 0; i--)
            _eventTypes.RemoveAt(i - 1);

        for (int i = _eventCamerasTypes.Count; i > 0; i--)
            _eventCamerasTypes.RemoveAt(i - 1);
    }

    /// <inheritdoc />
    public void Dispose()
    {
        // Only the watcher is released; the collections keep their contents.
        ChannelWatcher.Dispose();
    }
}
