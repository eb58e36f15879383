using System.Collections.ObjectModel;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.ViewModels;

namespace TelreRex.EventFeed.ViewModels;

/// <summary>
/// An event feed: the events it shows, the analytics sources feeding it, and how they are filtered.
/// Disposable, so its owner must release it.
/// </summary>
public interface IEventFeed : IDisposable
{
    /// <summary>
    /// Widget instance
    /// </summary>
    IFeedWidget Widget { get; }

    /// <summary>
    /// Events collection
    /// </summary>
    EventsCollection Events { get; }

    #region Properties

    /// <summary>
    /// Available channels
    /// </summary>
    ReadOnlyObservableCollection<TrackedAnalyticsChannel> Channels { get; }

    /// <summary>
    /// Available event types
    /// </summary>
    ReadOnlyObservableCollection<Type> EventTypes { get; }

    /// <summary>
    /// Available object types
    /// </summary>
    ReadOnlyObservableCollection<Type> ObjectTypes { get; }

    /// <summary>
    /// Available analytics conditions
    /// </summary>
    ReadOnlyObservableCollection<TrackedAnalyticsCondition> AnalyticsConditions { get; }

    /// <summary>
    /// Event image size
    /// </summary>
    int EventImageSize { get; set; }

    /// <summary>
    /// Maximum events count
    /// </summary>
    int MaxEventCount { get; set; }

    /// <summary>
    /// Maximum face track count
    /// </summary>
    int MaxFaceTrackCount { get; set; }

    /// <summary>
    /// Enable autoanimation
    /// </summary>
    bool IsAutoAnimating { get; set; }

    /// <summary>
    /// Show class confidence
    /// </summary>
    bool IsClassConfidenceShown { get; set; }

    /// <summary>
    /// Show alert
    /// </summary>
    bool NeedShowAlert { get; set; }

    /// <summary>
    /// Is event feed setup
    /// </summary>
    bool IsSetup { get; }

    /// <summary>
    /// Gets a value indicating whether any analytics is connected to this event feed.
    /// </summary>
    bool IsAnyAnalyticsConnected { get; }

    /// <summary>
    /// Whether more analytics can be added to this feed.
    /// </summary>
    bool CanAddAnalytics { get; }

    bool IsListViewMode { get; }

    #endregion

    /// <summary>
    /// Binds the feed to its widget; Widget is expected to be this instance afterwards.
    /// </summary>
    void Initialize(IFeedWidget widget);

    #region Analytics

    /// <summary>
    /// Adds all analytics
    /// </summary>
    void AddAllAnalyticsChannels();

    /// <summary>
    /// Add all analytics by type
    /// </summary>
    void AddAnalyticsChannelsByType(params AnalyticsModule[] analyticsModules);

    /// <summary>
    /// Whether channels of the given analytics module can still be added.
    /// </summary>
    bool CanAddAnalyticsChannelsByType(AnalyticsModule module);

    /// <summary>
    /// Track analytics connection
    /// </summary>
    void TrackAnalyticsConnection(params AnalyticsModule[] analyticsModules);

    /// <summary>
    /// Same channel has analytics.
    /// </summary>
    bool ChannelHasAnalytics(IServerChannel channel);

    /// <summary>
    /// Channel has analytics.
    /// </summary>
    bool ChannelIsSetup(IServerChannel channel);

    #endregion

    #region Channels

    /// <summary>
    /// Adds a server channel.
    /// </summary>
    void AddChannel(IServerChannel channel);

    /// <summary>
    /// Removes a channel with specified marker.
    /// </summary>
    void RemoveChannel(Marker channelMarker);

    /// <summary>
    /// Adds an analytics condition.
    /// </summary>
    void AddCondition(TrackedAnalyticsCondition condition);

    /// <summary>
    /// Removes an analytics condition.
    /// </summary>
    void RemoveCondition(TrackedAnalyticsCondition condition);

    /// <summary>
    /// Removes specified event from feed and storage
    /// </summary>
    void RemoveEvent(AnalyticsEventViewModel ev);

    /// <summary>
    /// Save event to local storage
    /// </summary>
    void SaveEvent(AnalyticsEventViewModel ev);

    /// <summary>
    /// Save gif event to local storage
    /// </summary>
    void SaveGifEvent(AnalyticsEventViewModel ev);

    /// <summary>
    /// Removes all events
    /// </summary>
    void Clear();

    /// <summary>
    /// Removes all channels
    /// </summary>
    void RemoveAllChannels();

    /// <summary>
    /// Remove all conditions
    /// </summary>
    void RemoveAllConditions();

    #endregion

    /// <summary>
    /// Adds specified event to the feed
    /// </summary>
    void AddEvent(AnalyticsEventViewModel ev);

    #region EventSettings

    /// <summary>
    /// Adds the event type.
    /// </summary>
    void AddEventType(Type eventType);

    /// <summary>
    /// Remove the event type.
    /// </summary>
    void RemoveEventType(Type eventType);

    #endregion

    /// <summary>
    /// Settings class for applying a filter for analytics events.
    /// </summary>
    IElementFilter RealtimeFilter { get; }
}
