/*
 * Keeps one realtime analytics stream per server and routes its events to client subscriptions.
 * CreateSubscription wraps the provider's four observable collections and registers a
 * ManualAnalyticsEventSubscription in _subLinks. It then groups the analyzers linked to the
 * requested channels by server and gives each group to that server's AnalyzeBundle. A bundle
 * stores AnalyzeData per subscription, rebuilds a RealtimeAnalyticsFilter on every change and
 * opens or closes one server subscription, whose event channel a background task drains and
 * dispatches. Later edits to the provider collections, the global channel list or a channel's
 * connection flags become bundle add and remove calls under _lock, which
 * CamerasOwnAnalyticsEventSource shares.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TelreRex.Client.Localization;
using Catel;
using Catel.Data;
using Catel.Logging;
using TelreRex.Client.SDK;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace TelreRex.Client.Models.Analytics;

public sealed partial class AnalyticsEventSource : IAnalyticsEventSource
{
    [Conditional("DEBUG")]
    static void Log(string message)
    {
    }

    private readonly IChannelsProvider _channelsProvider;
    /// <summary>
    /// Holds the AllChannels collection captured at construction, so Dispose detaches the handler
    /// from the same object it was attached to.
    /// </summary>
    private readonly INotifyCollectionChanged _channelsWrapper;
    private readonly IAnalyticsLinkService _analyticsLinkService;
    private readonly IServerProvider _serverProvider;
    /// <summary>
    /// Built with the same _subLinks dictionary and _lock object as this class, so both see one set
    /// of subscriptions.
    /// </summary>
    private readonly CamerasOwnAnalyticsEventSource _camerasOwnAnalytics;

    private INotificationService NotificationService { get; }
    private IAppEventsLog AppEventsLog { get; }
    private IAppOptions AppOptions { get; }

    /// <summary>
    /// Guards _subLinks and _analyzeBundles. The private helpers below take neither lock and expect
    /// the caller to hold this one. Monitor locks are reentrant, so nested lock blocks on the same
    /// thread do not block.
    /// </summary>
    private readonly object _lock = new();
    /// <summary>
    /// Holds at most one bundle per server. UpdateAdd looks a bundle up with SingleOrDefault on
    /// Server, which would throw if two bundles shared a server; its find-or-create step keeps that
    /// from happening.
    /// </summary>
    private readonly List<AnalyzeBundle> _analyzeBundles = new();

    /// <summary>
    /// Maps each logical subscription to its provider data and wrappers. Handlers find an entry by
    /// comparing collection references with ==, so each provider must expose its own collection
    /// instances. Otherwise the Single lookups throw.
    /// </summary>
    private readonly IDictionary<IEventSubscription, AnalyticsSubscription> _subLinks =
        new Dictionary<IEventSubscription, AnalyticsSubscription>();

    /// <summary>
    /// Every dependency is null-checked before the global channel handler is attached, so a failed
    /// check leaves no handler behind. From the attach onwards, changes to the channel list are
    /// processed.
    /// </summary>
    public AnalyticsEventSource(IAnalyticsLinkService analyticsLinkService, IServerProvider serverProvider,
        IChannelsProvider channelsProvider, INotificationService notificationService,
        IAppEventsLog appEventsLog, IAppOptions appOptions)
    {
        NotificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
        _analyticsLinkService = analyticsLinkService ?? throw new ArgumentNullException(nameof(analyticsLinkService));
        _serverProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
        AppEventsLog = appEventsLog ?? throw new ArgumentNullException(nameof(appEventsLog));
        AppOptions = appOptions ?? throw new ArgumentNullException(nameof(appOptions));
        _channelsProvider = channelsProvider ?? throw new ArgumentNullException(nameof(channelsProvider));
        _channelsWrapper = _channelsProvider.AllChannels;
        _channelsWrapper.CollectionChanged += ChannelsWrapper_CollectionChanged;
        _camerasOwnAnalytics = new CamerasOwnAnalyticsEventSource(_subLinks, _lock);
    }

    /// <summary>
    /// Disposes and drops every bundle whose server is in the given list. The ToArray snapshot is
    /// required because removing from _analyzeBundles while the Where query enumerates it would
    /// throw InvalidOperationException.
    /// </summary>
    private void TurnOfServers(IReadOnlyList<IServer> turnOffServers)
    {
        foreach (var bundle in _analyzeBundles.Where(b => turnOffServers.Contains(b.Server)).ToArray())
        {
            bundle.Dispose();
            _analyzeBundles.Remove(bundle);
        }
    }

    /// <summary>
    /// Reacts to the global channel list. Add and Remove handle only items that implement
    /// IAnalyzer, because subscriptions reach a server only through analyzers linked to their
    /// channels. Reset tears down every subscription. Replace and Move are ignored, and an unknown
    /// action throws.
    /// </summary>
    private void ChannelsWrapper_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        lock (_lock)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Each analyzer must also be an IServerChannel, or the Cast throws
                    // InvalidCastException.
                    foreach (var turnOnChannel in e.NewItems!.OfType<IAnalyzer>().Cast<IServerChannel>())
                    {
                        AddAnalyticsChannel(turnOnChannel);
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var turnOnChannel in e.OldItems!.OfType<IAnalyzer>().Cast<IServerChannel>())
                    {
                        RemoveAnalyticsChannel(turnOnChannel);
                    }

                    // Keeps a server of the removed items only if no channel left in AllChannels
                    // points to it. For example, removing both channels of server A and one of
                    // three channels of server B disposes A's bundle and keeps B's. Every removed
                    // item must be an IServerChannel for this Cast.
                    var turnOffServers = e.OldItems!.Cast<IServerChannel>().GroupBy(x => x.Server).Select(g => g.Key)
                        .Where(s => _channelsProvider.AllChannels.All(ch => ch.Server != s)).ToArray();
                    TurnOfServers(turnOffServers);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // DisposeSub removes entries from _subLinks, so the keys are snapshotted
                    // first.
                    foreach (var sub in _subLinks.Keys.ToArray())
                    {
                        DisposeSub(sub, EventArgs.Empty);
                    }

                    break;
                case NotifyCollectionChangedAction.Replace:
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// Reapplies a subscription's whole channel or condition list when a new analyzer concerns it.
    /// AnalyzeData.UpdateAdd and AddConditionId skip markers, analyzers and IDs they already hold,
    /// so passing items that are already tracked does not duplicate them in the bundle data.
    /// </summary>
    private void AddAnalyticsChannel(IServerChannel turnOnChannel)
    {
        // Selects subscriptions with a connected channel whose linked analyzers, as reported by
        // the link service, include the newly added analyzer.
        foreach (var subLink in _subLinks.Where(s => s.Value.AnalyzeData.AnalyticsChannels.Any(c =>
                     c.IsConnected && _analyticsLinkService.GetAnalyzers(c.Channel).Contains(turnOnChannel))))
        {
            var subChannels = subLink.Value.AnalyzeData.AnalyticsChannels;
            TrackAddChannels(subChannels, subChannels.ToArray());
        }

        // Selects subscriptions with a condition whose server marker matches the new analyzer's
        // server.
        foreach (var subLink in _subLinks.Where(s => s.Value.AnalyzeData.AnalyticsConditions.Any(c =>
                     turnOnChannel.Server.Matches(c.ServerMarker))))
        {
            var subConditions = subLink.Value.AnalyzeData.AnalyticsConditions;
            TrackAddConditions(subConditions, subConditions.ToArray());
        }
    }

    /// <summary>
    /// Untracks a removed analyzer channel in every subscription that lists a channel with the same
    /// Marker. Each related bundle drops that marker from its destinations and drops analyzers
    /// whose ExternalSource equals it.
    /// </summary>
    private void RemoveAnalyticsChannel(IServerChannel turnOffChannel)
    {
        foreach (var subLink in _subLinks.Values.Where(v => v.AnalyzeData.AnalyticsChannels.Any(c => c.Marker == turnOffChannel.Marker)))
        {
            // Finds the key by reference equality on the channel collection; Single throws if two
            // entries share one collection instance.
            var relatedSubscription = _subLinks.Single(s => s.Value.AnalyzeData.AnalyticsChannels == subLink.AnalyzeData.AnalyticsChannels).Key;
            foreach (var bundle in _analyzeBundles.Where(b => b.IsRelatedWith(relatedSubscription)).ToArray())
            {
                // Queries the current AllChannels, which still holds the analyzers whose
                // ExternalSource is the removed channel's marker; these are removed from the
                // bundle's analyzer list.
                var analyzers = _channelsProvider.AllChannels.OfType<IAnalyzer>()
                    .Where(a => a.ExternalSource == turnOffChannel.Marker).Cast<IServerChannel>().ToArray();
                bundle.RemoveAndUntrack(relatedSubscription, new[] { turnOffChannel }, analyzers);
            }
        }
    }

    /// <summary>
    /// The wrapper handlers resolve their subscription through _subLinks, so they can find it only
    /// after the entry below is added. Bundles are set up before that entry exists; SetupBundles
    /// needs only the subscription object, not the link.
    /// </summary>
    public IEventSubscription CreateSubscription(IAnalyticsChannelProvider channelProvider)
    {
        var eventWrapper = new ChangeNotificationWrapper(channelProvider.EventTypes);
        eventWrapper.CollectionChanged += EventWrapper_CollectionChanged;
        var objectWrapper = new ChangeNotificationWrapper(channelProvider.ObjectTypes);
        objectWrapper.CollectionChanged += ObjectWrapper_CollectionChanged;
        var channelWrapper = new ChangeNotificationWrapper(channelProvider.AnalyticsChannels);
        channelWrapper.CollectionChanged += ChannelWrapper_CollectionChanged;
        channelWrapper.CollectionItemPropertyChanged += ChannelWrapper_CollectionItemPropertyChanged;
        var conditionsWrapper = new ChangeNotificationWrapper(channelProvider.AnalyticsConditions);
        conditionsWrapper.CollectionChanged += ConditionsIdsWrapper_CollectionChanged;

        // Duplicate channel entries are removed before analyzer lookup, so each channel is
        // resolved once.
        var channels = channelProvider.AnalyticsChannels.Distinct().ToArray();
        var eventTypes = channelProvider.EventTypes;
        var objectTypes = channelProvider.ObjectTypes;
        var conditions = channelProvider.AnalyticsConditions;
        var logicSub = new ManualAnalyticsEventSubscription(channelProvider);
        // Disposing the subscription routes through DisposeSub, which detaches the wrappers and
        // removes the subscription from its bundles.
        logicSub.Disposed += DisposeSub;
        SetupBundles(logicSub, eventTypes.ToArray(), objectTypes?.ToArray(), conditions?.ToArray(), channels);
        lock (_lock)
        {
            _subLinks.Add(logicSub,
                new AnalyticsSubscription(channelProvider, channelWrapper, eventWrapper, objectWrapper, conditionsWrapper));
        }
        // The caller receives a notifying wrapper, while logicSub stays the key used in _subLinks
        // and in every bundle.
        return new NotifyEventSubscription(logicSub, NotificationService);
    }

    /// <summary>
    /// Only IsConnected and IsAnalyzing matter. The sender is the changed TrackedAnalyticsChannel
    /// item, not the collection. A channel is added to a subscription's bundles only when both
    /// flags are true; any other combination, such as connected but not analyzing, removes it.
    /// </summary>
    private void ChannelWrapper_CollectionItemPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(TrackedAnalyticsChannel.IsConnected) ||
            e.PropertyName == nameof(TrackedAnalyticsChannel.IsAnalyzing))
        {
            var trackedChannel = (TrackedAnalyticsChannel)sender!;
            lock (_lock)
            {
                // Matches subscriptions by the channel's Marker and snapshots them before the add
                // or remove changes bundle state.
                foreach (var analyticsSubscription in _subLinks.Where(v => v.Value.AnalyzeData.AnalyticsChannels.Any(c => c.Marker == trackedChannel.Marker)).ToArray())
                {
                    var destinationAddedChannels = analyticsSubscription.Value.AnalyzeData.AnalyticsChannels;
                    if (trackedChannel.IsConnected && trackedChannel.IsAnalyzing)
                    {
                        AddTrackedChannel(destinationAddedChannels, new[] { trackedChannel });
                    }
                    else
                    {
                        RemoveTrackedChannel(destinationAddedChannels, new[] { trackedChannel });
                    }
                }
            }

            // Runs after _lock has been released.
            _camerasOwnAnalytics.CheckSubscription(trackedChannel);
        }
    }

    /// <summary>
    /// Forwards event-type edits of one subscription to each bundle that holds it, and each bundle
    /// rebuilds its filter. The sender is matched by reference against each entry's EventTypes, and
    /// First throws if no entry matches. Reset is ignored, so bundles keep the types they already
    /// had. Replace and Move throw NotSupportedException.
    /// </summary>
    private void EventWrapper_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        lock (_lock)
        {
            var eventTypeCollection = (ReadOnlyObservableCollection<Type>)sender!;
            var sub = _subLinks.First(s => s.Value.AnalyzeData.EventTypes == eventTypeCollection);
            var relatedSubscription = sub.Key;
            var relatedBundles = _analyzeBundles.Where(b => b.IsRelatedWith(relatedSubscription)).ToArray();
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var analyzeBundle in relatedBundles)
                    {
                        analyzeBundle.AddEventType(relatedSubscription, e.NewItems!.Cast<Type>());
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var analyzeBundle in relatedBundles)
                    {
                        analyzeBundle.RemoveEventType(relatedSubscription, e.OldItems!.Cast<Type>());
                    }

                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    throw new NotSupportedException();
                default:
                    throw new ArgumentOutOfRangeException();
                case NotifyCollectionChangedAction.Reset:
                    break;
            }
        }
    }

    /// <summary>
    /// Same routing as the event-type handler, but the entry is matched by reference against
    /// ObjectTypes.
    /// </summary>
    private void ObjectWrapper_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        lock (_lock)
        {
            var objectTypeCollection = (ReadOnlyObservableCollection<Type>)sender!;
            var sub = _subLinks.First(s => s.Value.AnalyzeData.ObjectTypes == objectTypeCollection);
            var relatedSubscription = sub.Key;
            var relatedBundles = _analyzeBundles.Where(b => b.IsRelatedWith(relatedSubscription)).ToArray();
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var analyzeBundle in relatedBundles)
                    {
                        analyzeBundle.AddObjectType(relatedSubscription, e.NewItems!.Cast<Type>());
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var analyzeBundle in relatedBundles)
                    {
                        analyzeBundle.RemoveObjectType(relatedSubscription, e.OldItems!.Cast<Type>());
                    }

                    break;
                // Object type collections accept only Add and Remove; Reset is ignored and any
                // other change throws.
                default:
                    throw new ArgumentOutOfRangeException();
                case NotifyCollectionChangedAction.Reset:
                    break;
            }
        }
    }

    /// <summary>
    /// Unlike the type handlers, this one does not resolve the subscription itself.
    /// TrackAddConditions and TrackRemoveConditions find it from the collection reference.
    /// </summary>
    private void ConditionsIdsWrapper_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        var conditionCollection = (ReadOnlyObservableCollection<TrackedAnalyticsCondition>)sender!;
        lock (_lock)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    var destinationAddedConditions = e.NewItems!.Cast<TrackedAnalyticsCondition>().ToArray();
                    TrackAddConditions(conditionCollection, destinationAddedConditions);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    var destinationRemovedConditions = e.OldItems!.Cast<TrackedAnalyticsCondition>().ToArray();
                    TrackRemoveConditions(conditionCollection, destinationRemovedConditions);
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    throw new NotSupportedException();
                default:
                    throw new ArgumentOutOfRangeException();
                case NotifyCollectionChangedAction.Reset:
                    break;
            }
        }
    }

    /// <summary>
    /// Channel edits are forwarded whatever the channels' IsConnected or IsAnalyzing values are.
    /// Those flags are checked only in ChannelWrapper_CollectionItemPropertyChanged.
    /// </summary>
    private void ChannelWrapper_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        var channelCollection = (ReadOnlyObservableCollection<TrackedAnalyticsChannel>)sender!;
        lock (_lock)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    var destinationAddedChannels = e.NewItems!.Cast<TrackedAnalyticsChannel>().ToArray();
                    TrackAddChannels(channelCollection, destinationAddedChannels);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    var destinationRemovedChannels = e.OldItems!.Cast<TrackedAnalyticsChannel>().ToArray();
                    TrackRemoveChannels(channelCollection, destinationRemovedChannels);
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    throw new NotSupportedException();
                default:
                    throw new ArgumentOutOfRangeException();
                case NotifyCollectionChangedAction.Reset:
                    break;
            }
        }
    }

    /// <summary>
    /// Updates the bundles first, then tells the camera source which channels were removed.
    /// </summary>
    private void TrackRemoveChannels(ReadOnlyObservableCollection<TrackedAnalyticsChannel> channelCollection,
        params TrackedAnalyticsChannel[] destinationRemovedChannels)
    {
        RemoveTrackedChannel(channelCollection, destinationRemovedChannels);

        _camerasOwnAnalytics.Unsubscribe(destinationRemovedChannels);
    }

    /// <summary>
    /// Updates the bundles first, then tells the camera source which channels were added.
    /// </summary>
    private void TrackAddChannels(ReadOnlyObservableCollection<TrackedAnalyticsChannel> channelCollection,
        params TrackedAnalyticsChannel[] destinationAddedChannels)
    {
        AddTrackedChannel(channelCollection, destinationAddedChannels);

        _camerasOwnAnalytics.Subscribe(destinationAddedChannels);
    }

    /// <summary>
    /// Conditions go only to the bundles; the camera source is not told.
    /// </summary>
    private void TrackRemoveConditions(ReadOnlyObservableCollection<TrackedAnalyticsCondition> conditionCollection,
        params TrackedAnalyticsCondition[] destinationRemovedConditions)
    {
        RemoveTrackedCondition(conditionCollection, destinationRemovedConditions);
    }

    private void TrackAddConditions(ReadOnlyObservableCollection<TrackedAnalyticsCondition> conditionCollection,
        params TrackedAnalyticsCondition[] destinationAddedConditions)
    {
        AddTrackedCondition(conditionCollection, destinationAddedConditions);
    }

    /// <summary>
    /// Turns added channels into per-server bundle updates. It takes the analyzers linked to each
    /// added channel with a non-null Channel, removes duplicates, groups them by analyzer server
    /// and calls UpdateAdd once per server. For example, a channel linked to analyzers on servers
    /// S1 and S2 yields two calls, each carrying all added channels as destinations but only that
    /// server's analyzers. Channels with no linked analyzer change nothing.
    /// </summary>
    private void AddTrackedChannel(ReadOnlyObservableCollection<TrackedAnalyticsChannel> channelCollection, TrackedAnalyticsChannel[] destinationAddedChannels)
    {
        // Single proves exactly one entry matches, so the First lookup below returns the same
        // entry's value.
        var relatedSubscription = _subLinks
            .Single(s => s.Value.AnalyzeData.AnalyticsChannels == channelCollection).Key;
        var analyticSubLink = _subLinks
            .First(s => s.Value.AnalyzeData.AnalyticsChannels == channelCollection).Value;
        var serverAnalyzers = destinationAddedChannels.Where(c => c.Channel != null)
            .SelectMany(c => _analyticsLinkService.GetAnalyzers(c.Channel!))
            .Distinct().ToArray();
        if (serverAnalyzers.Length > 0)
        {
            foreach (var (server, analyzers) in serverAnalyzers.GroupBy(c => c.Server).ToDictionary(group => group.Key,
                         group => group.Select(g => g)))
            {
                UpdateAdd(relatedSubscription, analyticSubLink.AnalyzeData.EventTypes,
                    analyticSubLink.AnalyzeData.ObjectTypes,
                    destinationAddedChannels, server, analyzers, analyticSubLink.AnalyzeData.AnalyticsConditions);
            }
        }
    }

    /// <summary>
    /// The analyzer lookup only decides whether to act. The removal then goes to every bundle tied
    /// to the subscription, whatever their server. Each bundle's Update derives the analyzers to
    /// drop from the removed channels themselves.
    /// </summary>
    private void RemoveTrackedChannel(ReadOnlyObservableCollection<TrackedAnalyticsChannel> channelCollection, TrackedAnalyticsChannel[] destinationRemovedChannels)
    {
        var relatedSubscription = _subLinks
            .Single(s => s.Value.AnalyzeData.AnalyticsChannels == channelCollection).Key;
        var serverChannels = destinationRemovedChannels
            .Where(c => c.Channel != null)
            .SelectMany(c => _analyticsLinkService.GetAnalyzers(c.Channel!))
            .ToArray();
        if (serverChannels.Length > 0)
        {
            foreach (var bundle in _analyzeBundles.Where(b => b.IsRelatedWith(relatedSubscription)).ToArray())
            {
                bundle.UpdateRemove(relatedSubscription,
                    destinationRemovedChannels
                        .Select(x => x.Channel!).ToArray(), Array.Empty<string>());
            }
        }
    }

    /// <summary>
    /// Finds analytics-capable servers whose Host equals the host of an added condition's
    /// ServerMarker. It then calls UpdateAdd once per server with no channels or analyzers and the
    /// subscription's full condition list. For example, added conditions on hosts h1, h1 and h2
    /// give two calls. Condition IDs already held are skipped by AddConditionId.
    /// </summary>
    private void AddTrackedCondition(ReadOnlyObservableCollection<TrackedAnalyticsCondition> conditionCollection,
        TrackedAnalyticsCondition[] destinationAddedConditions)
    {
        var relatedSubscription = _subLinks
            .Single(s => s.Value.AnalyzeData.AnalyticsConditions == conditionCollection).Key;
        var analyticSubLink = _subLinks
            .First(s => s.Value.AnalyzeData.AnalyticsConditions == conditionCollection).Value;
        var servers = _serverProvider.Servers.Where(x => x.Analytics != null)
            .Where(s => destinationAddedConditions.Any(x => x.ServerMarker.Host == s.Host)).Distinct();
        foreach (var server in servers.ToArray())
        {
            UpdateAdd(relatedSubscription, analyticSubLink.AnalyzeData.EventTypes,
                analyticSubLink.AnalyzeData.ObjectTypes,
                Array.Empty<TrackedAnalyticsChannel>(), server, Array.Empty<IServerChannel>(),
                analyticSubLink.AnalyzeData.AnalyticsConditions);
        }
    }

    /// <summary>
    /// Runs the inner check against server.Marker.Host, while the server query compares s.Host. The
    /// removal runs once per matching server, and each time over all related bundles with every
    /// removed ID. A repeated removal is harmless, because List.Remove ignores an ID that is no
    /// longer present.
    /// </summary>
    private void RemoveTrackedCondition(ReadOnlyObservableCollection<TrackedAnalyticsCondition> conditionCollection,
        TrackedAnalyticsCondition[] destinationRemovedConditions)
    {
        var relatedSubscription = _subLinks
            .Single(s => s.Value.AnalyzeData.AnalyticsConditions == conditionCollection).Key;
        var servers = _serverProvider.Servers.Where(x => x.Analytics != null)
            .Where(s => destinationRemovedConditions.Any(c => c.ServerMarker.Host == s.Host)).Distinct().ToArray();
        for (int i = 0; i < servers.Length; i++)
        {
            var server = servers[i];
            if (destinationRemovedConditions
                    .Where(condition => condition.ServerMarker.Host == server.Marker.Host).ToList()
                    .Count > 0)
            {
                foreach (var bundle in _analyzeBundles.Where(b => b.IsRelatedWith(relatedSubscription)).ToArray())
                {
                    bundle.UpdateRemove(relatedSubscription, Array.Empty<IServerChannel>(),
                        destinationRemovedConditions.Select(x => x.ID.ToString()).ToList());
                }
            }
        }
    }

    /// <summary>
    /// Takes _lock itself, because CreateSubscription calls it outside the lock. A subscription
    /// whose channels link to no analyzer gets no bundle here, even when it has conditions.
    /// </summary>
    private void SetupBundles(IEventSubscription subscription, Type[] events, Type[]? objects,
        TrackedAnalyticsCondition[]? conditions, params TrackedAnalyticsChannel[] channels)
    {
        var serverAnalyzers = channels
            .Select(c => c.Channel)
            .Where(c => c != null)
            .SelectMany(c => _analyticsLinkService.GetAnalyzers(c!))
            .Distinct()
            .ToArray();
        if (serverAnalyzers.Length > 0)
        {
            var dictionary = serverAnalyzers.GroupBy(c => c.Server)
                .ToDictionary(group => group.Key, group => group.Select(g => g));
            lock (_lock)
            {
                foreach (var (server, analyzers) in dictionary)
                {
                    UpdateAdd(subscription, events, objects, channels, server, analyzers, conditions);
                }
            }
        }
    }

    /// <summary>
    /// Finds or creates the bundle for the server, then merges the subscription into it. A bundle
    /// is created and listed even if its Add then returns early because the server has no
    /// analytics. Such an empty bundle is removed by the IsEmpty sweep in DisposeSub.
    /// </summary>
    private void UpdateAdd(IEventSubscription subscription, IEnumerable<Type> events, IEnumerable<Type>? objects,
        TrackedAnalyticsChannel[] channels, IServer server, IEnumerable<IServerChannel> serverAnalyzers, IReadOnlyList<TrackedAnalyticsCondition>? conditions)
    {
        var existBundle = _analyzeBundles.SingleOrDefault(b => b.Server == server);
        if (existBundle == null)
        {
            existBundle = new AnalyzeBundle(server, _analyticsLinkService, AppEventsLog, AppOptions);
            _analyzeBundles.Add(existBundle);
        }

        existBundle.UpdateAdd(subscription, channels, serverAnalyzers, events, objects, conditions);
    }

    /// <summary>
    /// The sender must be a ManualEventSubscription, or the cast throws. It comes either from the
    /// Disposed event or from a _subLinks key passed by Reset or Dispose. The handler is detached
    /// first, so a second disposal does not call back in here. After the link is removed, the
    /// subscription leaves every bundle that holds it, and bundles left empty are dropped from the
    /// list.
    /// </summary>
    private void DisposeSub(object? sender, EventArgs e)
    {
        var subscription = (ManualEventSubscription)sender!;
        subscription.Disposed -= DisposeSub;
        lock (_lock)
        {
            if (_subLinks.TryGetValue(subscription, out var remove))
            {
                remove.EventWrapper.CollectionChanged -= EventWrapper_CollectionChanged;
                remove.EventWrapper.UnsubscribeFromAllEvents();
                remove.ObjectWrapper.CollectionChanged -= ObjectWrapper_CollectionChanged;
                remove.ObjectWrapper.UnsubscribeFromAllEvents();
                remove.ConditionsWrapper.CollectionChanged -= ConditionsIdsWrapper_CollectionChanged;
                remove.ConditionsWrapper.UnsubscribeFromAllEvents();
                remove.ChannelWrapper.CollectionChanged -= ChannelWrapper_CollectionChanged;
                remove.ChannelWrapper.CollectionItemPropertyChanged -= ChannelWrapper_CollectionItemPropertyChanged;
                remove.ChannelWrapper.UnsubscribeFromAllEvents();
                _subLinks.Remove(subscription);
            }

            foreach (var analyzeBundle in _analyzeBundles.Where(b => b.IsRelatedWith(subscription)).ToArray())
            {
                analyzeBundle.Remove(subscription);
            }

            foreach (var bundle in _analyzeBundles.Where(b => b.IsEmpty).ToArray())
            {
                _analyzeBundles.Remove(bundle);
            }
        }
    }

    /// <summary>
    /// Detaches the global channel handler before teardown, so channel changes no longer reach this
    /// source. Removing every subscription empties the bundles, and RefreshFilter closes a bundle's
    /// server stream once it has no subscriptions.
    /// </summary>
    public void Dispose()
    {
        _channelsWrapper.CollectionChanged -= ChannelsWrapper_CollectionChanged;
        lock (_lock)
        {
            foreach (var subscription in _subLinks.Keys.ToArray())
            {
                DisposeSub(subscription, EventArgs.Empty);
            }
        }

        _camerasOwnAnalytics.Dispose();
    }

    private sealed partial class AnalyzeBundle : IDisposable
    {
        /// <summary>
        /// The server whose analytics stream this bundle filters; the outer class keys its
        /// find-or-create lookup on it.
        /// </summary>
        public IServer Server { get; }
        private readonly IAnalyticsLinkService _analyticsLinkService;
        private IAppEventsLog AppEventsLog { get; }
        private IAppOptions AppOptions { get; }

        /// <summary>
        /// Read from Server on every access. While it is null, Add, Update, RemoveAndUntrack and
        /// Remove return without changing anything.
        /// </summary>
        private IServerAnalytics? Analytics => Server.Analytics;

        /// <summary>
        /// The bundle's own lock, separate from the outer _lock. Outer code calls bundle methods
        /// while holding _lock, so locks are taken outer first, then bundle.
        /// </summary>
        private readonly object _lock = new();

        /// <summary>
        /// Per-subscription acceptance data; GetFilter merges all entries into the server filter.
        /// </summary>
        private readonly
            IDictionary<IEventSubscription, AnalyzeData>
            _subscriptions = new Dictionary<IEventSubscription, AnalyzeData>();

        /// <summary>
        /// Completed whenever no stream is being read. RefreshFilter treats a completed task as a
        /// finished reader and closes the subscription so that a new one can be opened.
        /// </summary>
        private Task _processTask = Task.CompletedTask;
        /// <summary>
        /// The one server analytics subscription this bundle may hold; it is null when closed.
        /// </summary>
        private IRealtimeAnalyticsSubscription? _subscription;

        public bool IsEmpty
        {
            get
            {
                lock (_lock)
                {
                    return _subscriptions.Count == 0;
                }
            }
        }

        /// <summary>
        /// Subscribes to option changes at once, so an IncludeTestEvents change reaches the filter
        /// of a bundle that already has subscriptions.
        /// </summary>
        public AnalyzeBundle(IServer server, IAnalyticsLinkService service, IAppEventsLog appEventsLog,
            IAppOptions appOptions)
        {
            Server = server ?? throw new ArgumentNullException(nameof(server));
            AppEventsLog = appEventsLog ?? throw new ArgumentNullException(nameof(appEventsLog));
            AppOptions = appOptions ?? throw new ArgumentNullException(nameof(appOptions));
            _analyticsLinkService = service ?? throw new ArgumentNullException(nameof(service));
            OptionsSubscription();
        }

        void OptionsSubscription()
        {
            // The options that the client registers (its user profile's) tell their changes.
            if (AppOptions is System.ComponentModel.INotifyPropertyChanged options) options.PropertyChanged += Options_PropertyChanged;
        }

        void OptionsUnsubscription()
        {
            if (AppOptions is System.ComponentModel.INotifyPropertyChanged options) options.PropertyChanged -= Options_PropertyChanged;
        }

        /// <summary>
        /// Only IncludeTestEvents triggers a rebuild, because it is the only option GetFilter
        /// reads.
        /// </summary>
        private void Options_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IAppOptions.IncludeTestEvents))
            {
                lock (_lock)
                {
                    RefreshFilter();
                }
            }
        }

        public bool IsRelatedWith(IEventSubscription eventSubscription)
        {
            lock (_lock)
            {
                return _subscriptions.ContainsKey(eventSubscription);
            }
        }

        /// <summary>
        /// Loops until WaitToReadAsync reports the channel completed, and drains every buffered
        /// event on each wake-up. If dispatching an event throws, that event is dropped and the
        /// loop waits again; WaitToReadAsync returns at once while items remain, so reading resumes
        /// with the next event. An exception from WaitToReadAsync itself faults this task, and
        /// RefreshFilter later sees it as completed.
        /// </summary>
        private async Task ReceiveEventsAsync(ChannelReader<AnalyticsEvent> channelReader)
        {
            while (await channelReader.WaitToReadAsync().ConfigureAwait(false))
            {
                try
                {
                    while (channelReader.TryRead(out var analyticsEvent))
                    {
                        AnalyticsOnNewEvent(analyticsEvent);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Collects the matching subscriptions under the lock and raises the events after releasing
        /// it, so subscriber handlers run without holding the bundle lock. The object type tested
        /// is the runtime type of the ObjectClassType value. Every key must be a
        /// ManualEventSubscription, or the Cast throws.
        /// </summary>
        private void AnalyticsOnNewEvent(AnalyticsEvent analyticsEvent)
        {
            var channelMarker = analyticsEvent.Source;
            var eventType = analyticsEvent.GetType();
            var objectType = analyticsEvent.ObjectClassType.GetType();
            var subscriptions = Enumerable.Empty<IEventSubscription>().ToList();
            lock (_lock)
            {
                subscriptions.AddRange(_subscriptions.Where(sub =>
                        sub.Value.IsEventAcceptable(channelMarker, eventType) &&
                        sub.Value.IsObjectAcceptable(objectType))
                    .Select(sub => sub.Key));
            }

            foreach (var manualEventSubscription in subscriptions.Cast<ManualEventSubscription>())
            {
                manualEventSubscription.RaiseEvent(this, analyticsEvent);
            }
        }

        /// <summary>
        /// Returns without registering when the server has no analytics, and throws on a duplicate
        /// subscription. On success it rebuilds the filter, which may open the server stream.
        /// </summary>
        private void Add(IEventSubscription subscription, AnalyzeData analyzeData)
        {
            lock (_lock)
            {
                if (Analytics == null)
                {
                    return;
                }

                if (_subscriptions.ContainsKey(subscription))
                {
                    throw new InvalidOperationException("Already contains subscription");
                }

                _subscriptions.Add(subscription, analyzeData);
                RefreshFilter();
            }
        }

        /// <summary>
        /// Runs with _lock held. For example, on the first Add the task is already completed and
        /// _subscription is null, so the close does nothing. A non-empty filter then creates the
        /// subscription, starts the reader and sets the filter. On a later Add the reader is still
        /// running, so only Set is called with the new filter. An empty filter or no subscriptions
        /// closes the stream.
        /// </summary>
        private void RefreshFilter()
        {

            // Ensures a subscription whose reader has ended, normally or by fault, is replaced
            // rather than reused.
            if (_processTask.IsCompleted)
            {
                CloseSubscription();
            }

            if (_subscriptions.Count > 0)
            {
                var filter = GetFilter();
                if (filter.IsEmpty)
                {
                    CloseSubscription();
                    return;
                }

                if (_subscription == null && Analytics != null)
                {
                    _subscription = Analytics.CreateSubscription();
                    _subscription.OnException += Subscription_OnException;
                    _processTask = ReceiveEventsAsync(_subscription.Events);
                }
                
                _subscription?.Set(filter);
            }
            else
            {
                CloseSubscription();
            }
        }

        /// <summary>
        /// Logs stream errors as system entries marked with this server.
        /// </summary>
        private void Subscription_OnException(object? sender, Exception ex)
        {
            AppEventsLog.Error(Server.Marker, Localization.Global.Language.ErrorWhileMapAnalyticsEvent, TypeOfEventMessage.System, ex);
        }

        /// <summary>
        /// Detaches and disposes the stream, then resets the task reference without awaiting the
        /// old reader.
        /// </summary>
        private void CloseSubscription()
        {
            if (_subscription != null)
            {
                _subscription.OnException -= Subscription_OnException;
                _subscription.Dispose();
                _subscription = null;
            }

            _processTask = Task.CompletedTask;
        }
        partial class AnalyzeData
        {
            protected List<IServerChannel> Analyzers { get; }
            protected List<Type> Events { get; }
            protected List<Marker> DestinationChannelMarkers { get; }
            private List<Type> Objects { get; }

            public AnalyzeData(List<IServerChannel> analyticsChannels, List<Type> events,
                List<Marker> destinationChannelMarkers, List<Type> objects)
            {
                Analyzers = analyticsChannels ?? throw new ArgumentNullException(nameof(analyticsChannels));
                Events = events ?? throw new ArgumentNullException(nameof(events));
                DestinationChannelMarkers = destinationChannelMarkers ??
                                            throw new ArgumentNullException(nameof(destinationChannelMarkers));
                Objects = objects ?? throw new ArgumentNullException(nameof(objects));
            }

            public int[] GetChannelsID()
            {
                return Analyzers.Select(c => c.ChannelID).ToArray();
            }

            /// <summary>
            /// Rejects event types the subscription does not hold. An event whose source is
            /// Marker.Empty passes on type alone. Otherwise its source must be a destination
            /// channel and an analyzer's ExternalSource. For example, with Events {T}, destinations
            /// {cam1} and an analyzer sourced from cam1, T from cam1 passes, T from cam2 fails and
            /// T with an empty source passes.
            /// </summary>
            public virtual bool IsEventAcceptable(Marker channelMarker, Type eventType)
            {
                var destinationChannelMarkers = DestinationChannelMarkers;
                var analyzers = Analyzers;
                if (!Events.Contains(eventType))
                    return false;
                if (channelMarker != Marker.Empty)
                {
                    if (!destinationChannelMarkers.Contains(channelMarker))
                        return false;
                    if (analyzers.Count == 0)
                        return false;
                    // Every stored analyzer must implement IAnalyzer, or the Cast throws.
                    if (!analyzers.Cast<IAnalyzer>().Select(a => a.ExternalSource).Distinct().Contains(channelMarker))
                        return false;
                }

                return true;
            }

            /// <summary>
            /// Exact type match only. An empty Objects list rejects every event, since
            /// AnalyticsOnNewEvent requires both checks.
            /// </summary>
            public bool IsObjectAcceptable(Type objectType)
            {
                if (!Objects.Contains(objectType))
                    return false;

                return true;
            }

            /// <summary>
            /// Adds only markers and analyzers not already present, comparing by Marker, so
            /// repeated calls with the same channels leave the lists unchanged.
            /// </summary>
            public void UpdateAdd(IReadOnlyList<IServerChannel> changedChannels,
                IReadOnlyList<IServerChannel> addedAnalyzers)
            {
                foreach (var channel in changedChannels)
                {
                    var marker = channel.Marker;
                    if (!DestinationChannelMarkers.Contains(marker))
                    {
                        DestinationChannelMarkers.Add(marker);
                    }
                }

                foreach (var addedAnalyzer in addedAnalyzers)
                {
                    if (Analyzers.All(a => a.Marker != addedAnalyzer.Marker))
                    {
                        Analyzers.Add(addedAnalyzer);
                    }
                }
            }

            /// <summary>
            /// Removes by Marker, matching the dedupe rule of UpdateAdd.
            /// </summary>
            public void RemoveAndUntrack(IReadOnlyList<IServerChannel> changedChannels,
                IReadOnlyList<IServerChannel> analyzers)
            {
                DestinationChannelMarkers.RemoveAll(x => changedChannels.Any(c => c.Marker == x));
                Analyzers.RemoveAll(c => analyzers.Select(a => a.Marker).Contains(c.Marker));
            }

            public IReadOnlyList<Type> GetEventTypes()
            {
                return Events.ToArray();
            }

            /// <summary>
            /// The base type holds no conditions. Condition IDs passed to a plain AnalyzeData
            /// through AddConditionId or RemoveConditionId are ignored.
            /// </summary>
            public virtual IReadOnlyList<string> GetConditionsIds()
            {
                return Array.Empty<string>();
            }

            public void AddEventType(Type eventType)
            {
                if (!Events.Contains(eventType))
                {
                    Events.Add(eventType);
                }
            }

            public void RemoveEventType(Type eventType)
            {
                Events.Remove(eventType);
            }

            public IReadOnlyList<Type> GetObjectTypes()
            {
                return Objects.ToArray();
            }

            public void AddObjectType(Type objectType)
            {
                if (!Objects.Contains(objectType))
                {
                    Objects.Add(objectType);
                }
            }

            public void RemoveObjectType(Type objectType)
            {
                Objects.Remove(objectType);
            }

            public virtual void AddConditionId(string id)
            { }

            public virtual void RemoveConditionId(string id)
            { }
        }

        /// <summary>
        /// Adds a list of condition IDs. GetFilter sends them to the server grouped by the concrete
        /// subclass.
        /// </summary>
        abstract class ConditionAnalyzeData : AnalyzeData
        {
            protected ConditionAnalyzeData(List<IServerChannel> analyticsChannels, List<Type> events,
                List<Marker> destinationChannelMarkers, List<Type> objects, List<string> conditionsIds) : base(
                analyticsChannels, events, destinationChannelMarkers, objects)
            {
                ConditionsIds = conditionsIds ?? throw new ArgumentNullException(nameof(conditionsIds));
            }

            private List<string> ConditionsIds { get; }

            public override IReadOnlyList<string> GetConditionsIds()
            {
                return ConditionsIds.ToArray();
            }

            /// <summary>
            /// Skips an ID already held; RemoveConditionId ignores an absent one.
            /// </summary>
            public override void AddConditionId(string id)
            {
                if (!ConditionsIds.Contains(id))
                {
                    ConditionsIds.Add(id);
                }
            }

            public override void RemoveConditionId(string id)
            {
                ConditionsIds.Remove(id);
            }

            public override bool IsEventAcceptable(Marker channelMarker, Type eventType)
            {
                return base.IsEventAcceptable(channelMarker, eventType);
            }
        }

        /// <summary>
        /// Chosen when a subscription has conditions but none of its event types derives from
        /// CompoundEvent.
        /// </summary>
        class ClassCountingConditionAnalyzeData : ConditionAnalyzeData
        {
            public ClassCountingConditionAnalyzeData(List<IServerChannel> analyticsChannels, List<Type> events,
                List<Marker> destinationChannelMarkers, List<Type> objects, List<string> conditionsIds) : base(
                analyticsChannels, events, destinationChannelMarkers, objects, conditionsIds)
            {
            }

            /// <summary>
            /// A ClassCountingNotifyEvent with a non-empty source returns true before the base type
            /// check, even when that type is not among the subscribed events; the object check in
            /// AnalyticsOnNewEvent still applies.
            /// </summary>
            public override bool IsEventAcceptable(Marker channelMarker, Type eventType)
            {
                // Для событий без подтверждающих событий прокидываем из любых камер без явного указания
                if (channelMarker != Marker.Empty &&
                    eventType == typeof(ClassCountingNotifyEvent))
                {
                    return true;
                }

                return base.IsEventAcceptable(channelMarker, eventType);
            }
        }

        /// <summary>
        /// Chosen when a subscription has conditions and an event type derived from CompoundEvent.
        /// </summary>
        class CompoundEventsConditionAnalyzeData : ConditionAnalyzeData
        {
            public CompoundEventsConditionAnalyzeData(List<IServerChannel> analyticsChannels, List<Type> events,
                List<Marker> destinationChannelMarkers, List<Type> objects, List<string> conditionsIds) : base(
                analyticsChannels, events, destinationChannelMarkers, objects, conditionsIds)
            {
            }

            /// <summary>
            /// IsSubclassOf excludes CompoundEvent itself, so only derived types take the early
            /// accept; an event with an empty source falls through to the base check.
            /// </summary>
            public override bool IsEventAcceptable(Marker channelMarker, Type eventType)
            {
                // Для событий без подтверждающих событий прокидываем из любых камер без явного указания
                // CompoundEvent отбирается без учета камеры
                if (channelMarker != Marker.Empty &&
                    eventType.IsSubclassOf(typeof(CompoundEvent)))
                {
                    return true;
                }

                return base.IsEventAcceptable(channelMarker, eventType);
            }
        }

        /// <summary>
        /// Merges all subscriptions into one server filter: channel IDs, event types per channel,
        /// the two kinds of condition IDs and the service flags. For example, subscription A on
        /// channels 1 and 2 with types E1 and E2, plus subscription B on channel 2 with E3, gives
        /// channel 1 the list E1, E2 and channel 2 the list E1, E2, E3, each cut to channelEvents.
        /// </summary>
        private RealtimeAnalyticsFilter GetFilter()
        {
            var channelsIds = _subscriptions.Values.SelectMany(x => x.GetChannelsID()).Distinct().ToList();

            // Keyed per subscription, but only its flattened values are used, to form allEvents.
            var eventsTypes = _subscriptions.ToDictionary(subscription => subscription.Key,
                subscription => subscription.Value.GetEventTypes().Distinct().ToList());

            var distinctConditionIds = _subscriptions.Values.OfType<ClassCountingConditionAnalyzeData>().ToList()
                .SelectMany(x => x.GetConditionsIds())
                .Distinct().ToList();
            var compoundConditionIds = _subscriptions.Values.OfType<CompoundEventsConditionAnalyzeData>().ToList()
                .SelectMany(x => x.GetConditionsIds())
                .Distinct().ToList();

            var allEvents = eventsTypes.Values.SelectMany(x => x).Distinct().ToList();


            bool hasAlarm = allEvents.Any(item => item.IsSubclassOf(typeof(AlarmEvent)));
            // Unknown events, parking-related types and TextIntegrationEvent are kept out of the
            // per-channel lists. Parking types still set hasParkingEvents below.
            var knownChannelEvents = allEvents.Where(x => x != typeof(UnknownAnalyticsEvent)).ToList();
            var nonChannelEvents = KnownEventTypes.ParkingRelatedEvents.Append(typeof(TextIntegrationEvent));
#pragma warning disable CS0618 // Тип или член устарел
            var channelEvents = knownChannelEvents.Except(nonChannelEvents);
#pragma warning restore CS0618 // Тип или член устарел
            var hasParkingEvents =
                allEvents.Intersect(KnownEventTypes.ParkingRelatedEvents).Any();
            var hasLprEvents =
                allEvents.Intersect(KnownEventTypes.LprRelatedEvents).Any();
            var hasRepeatedPassageEvents =
                allEvents.Intersect(KnownEventTypes.RepeatedPassageRelatedEvents).Any();
            var hasPersonCheckpointEvents =
                allEvents.Intersect(KnownEventTypes.PersonCheckpointRelatedEvents).Any();
            var like8894Requested = AppOptions.IncludeTestEvents;


            // hasAlarm tests derivation from AlarmEvent, while CompleteSourceEvents tests against
            // KnownEventTypes.AlarmEvents.
            if (hasAlarm)
            {
                channelEvents = CompleteSourceEvents(channelEvents);
            }

            var serverChannelsFilters = new List<ServerChannelsFilter>();
            foreach (var channelId in channelsIds)
            {
                // A channel gets only the types of subscriptions that include it, limited to
                // channelEvents.
                var concreteChannelEvents = _subscriptions
                    .Where(s => s.Value.GetChannelsID().Contains(channelId))
                    .SelectMany(s => s.Value.GetEventTypes())
                    .Distinct()
                    .Where(t => channelEvents.Contains(t))
                    .ToList();
                serverChannelsFilters.Add(new ServerChannelsFilter(channelId, concreteChannelEvents));
            }

            var eventsData = new WithServiceEventsData(hasParkingEvents, hasRepeatedPassageEvents,
                like8894Requested, hasAlarm, hasLprEvents, hasPersonCheckpointEvents);
            var filter = new RealtimeAnalyticsFilter(serverChannelsFilters,
                eventsData, distinctConditionIds, compoundConditionIds);

            return filter;
        }

        /// <summary>
        /// Adds all code-recognized event types when the list holds an alarm event but no
        /// code-recognized one. For example, {A} with A an alarm event becomes {A} plus every
        /// code-recognized type. {A, C}, with C code-recognized, is unchanged, and a list without
        /// alarm events is unchanged.
        /// </summary>
        private static IEnumerable<Type> CompleteSourceEvents(IEnumerable<Type> channelEvents)
        {
            var list = channelEvents.ToList();
            if (!list.Intersect(KnownEventTypes.AlarmEvents).Any()) return list;

            if (list.Intersect(KnownEventTypes.CodeRecognizedEvents).Any())
            {
                return list;
            }

            return list.Union(KnownEventTypes.CodeRecognizedEvents);
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException if the subscription was never registered, for
        /// example when Add returned early. The analyzers to add or drop are derived from the
        /// changed channels through the link service; condition IDs go through the virtual methods,
        /// which the base AnalyzeData ignores.
        /// </summary>
        private void Update(IEventSubscription subscription, IReadOnlyList<IServerChannel> destinationChannelsChanged,
            bool isAdd, IReadOnlyList<string> conditionsIds)
        {
            lock (_lock)
            {
                if (Analytics == null)
                {
                    return;
                }

                var subscriptionData = _subscriptions[subscription];
                var allAnalytics = destinationChannelsChanged.SelectMany(x => _analyticsLinkService.GetAnalyzers(x))
                    .Distinct().ToArray();
                if (isAdd)
                {
                    subscriptionData.UpdateAdd(destinationChannelsChanged, allAnalytics);
                }
                else
                {
                    subscriptionData.RemoveAndUntrack(destinationChannelsChanged, allAnalytics);
                }

                foreach (var id in conditionsIds)
                {
                    if (isAdd)
                    {
                        subscriptionData.AddConditionId(id);
                    }
                    else
                    {
                        subscriptionData.RemoveConditionId(id);
                    }
                }

                RefreshFilter();
            }
        }

        /// <summary>
        /// For a registered subscription, only the channels and condition IDs are merged; the given
        /// event types, object types and analyzers are ignored, and analyzers are derived from the
        /// channels. For a new subscription the data kind is chosen. Non-empty conditions with a
        /// type derived from CompoundEvent give CompoundEventsConditionAnalyzeData, other non-empty
        /// conditions give ClassCountingConditionAnalyzeData, and no conditions give a plain
        /// AnalyzeData.
        /// </summary>
        public void UpdateAdd(IEventSubscription sub, IEnumerable<TrackedAnalyticsChannel> destinationAddedChannels,
            IEnumerable<IServerChannel> serverAnalyzers, IEnumerable<Type> eventTypes, IEnumerable<Type>? objectTypes,
            IReadOnlyList<TrackedAnalyticsCondition>? conditions)
        {
            lock (_lock)
            {
                if (_subscriptions.ContainsKey(sub))
                {
                    Update(sub, destinationAddedChannels.Select(c => c.Channel!).ToArray(), true,
                        conditions.Select(x => x.ID).ToList());
                }
                else
                {
                    AnalyzeData analyzeData;
                    if (conditions.Any())
                    {
                        var types = eventTypes.ToList();
                        if (types.Any(x => x.IsSubclassOf(typeof(CompoundEvent))))
                        {
                            analyzeData = new CompoundEventsConditionAnalyzeData(serverAnalyzers.ToList(),
                                types,
                                destinationAddedChannels.Select(c => c.Marker).ToList(),
                                objectTypes.ToList(),
                                conditions.Select(x => x.ID).ToList());
                        }
                        else
                        {
                            analyzeData = new ClassCountingConditionAnalyzeData(serverAnalyzers.ToList(),
                                types,
                                destinationAddedChannels.Select(c => c.Marker).ToList(),
                                objectTypes.ToList(),
                                conditions.Select(x => x.ID).ToList());
                        }
                    }
                    else
                    {
                        analyzeData = new AnalyzeData(serverAnalyzers.ToList(),
                            eventTypes.ToList(),
                            destinationAddedChannels.Select(c => c.Marker).ToList(),
                            objectTypes.ToList());
                    }

                    Add(sub, analyzeData);
                }
            }
        }

        /// <summary>
        /// Removal counterpart of the registered branch of UpdateAdd: it untracks the channels and
        /// removes the condition IDs.
        /// </summary>
        public void UpdateRemove(IEventSubscription relatedSubscription, IReadOnlyList<IServerChannel> removedChannels,
            IReadOnlyList<string> conditionsIds)
        {
            Update(relatedSubscription, removedChannels, false, conditionsIds);
        }

        /// <summary>
        /// Unlike Update, the analyzers to drop come from the caller rather than from the link
        /// service; the indexer throws if the subscription is absent.
        /// </summary>
        public void RemoveAndUntrack(IEventSubscription subscription, IReadOnlyList<IServerChannel> destinationChannelsChanged,
            IReadOnlyList<IServerChannel> analyzers)
        {
            lock (_lock)
            {
                if (Analytics == null)
                {
                    return;
                }

                _subscriptions[subscription].RemoveAndUntrack(destinationChannelsChanged, analyzers);
                RefreshFilter();
            }
        }

        /// <summary>
        /// Throws when the subscription is absent while the server has analytics. The filter
        /// rebuild closes the stream once the last subscription leaves.
        /// </summary>
        public void Remove(IEventSubscription subscription)
        {
            lock (_lock)
            {
                if (Analytics == null)
                {
                    return;
                }

                if (!_subscriptions.Remove(subscription))
                {
                    throw new InvalidOperationException("Does not contain subscription");
                }

                RefreshFilter();
            }
        }

        /// <summary>
        /// Clearing before RefreshFilter makes the rebuild close the server stream.
        /// </summary>
        public void Dispose()
        {
            lock (_lock)
            {
                OptionsUnsubscription();
                _subscriptions.Clear();
                RefreshFilter();
            }
        }

        /// <summary>
        /// Unlike Update and Remove, these four type methods do not check Analytics. First throws
        /// if the subscription is not registered, and each call rebuilds the filter.
        /// </summary>
        public void AddEventType(IEventSubscription relatedSubscription, IEnumerable<Type> eventTypes)
        {
            lock (_lock)
            {
                var analyzeData = _subscriptions.First(x => x.Key == relatedSubscription).Value;
                foreach (var eventType in eventTypes)
                {
                    analyzeData.AddEventType(eventType);
                }

                RefreshFilter();
            }
        }

        /// <summary>
        /// Removes each listed event type from the subscription's data and rebuilds the filter;
        /// First throws if the subscription is not registered.
        /// </summary>
        public void RemoveEventType(IEventSubscription relatedSubscription, IEnumerable<Type> eventTypes)
        {
            lock (_lock)
            {
                var analyzeData = _subscriptions.First(x => x.Key == relatedSubscription).Value;
                foreach (var eventType in eventTypes)
                {
                    analyzeData.RemoveEventType(eventType);
                }

                RefreshFilter();
            }
        }

        /// <summary>
        /// Adds each object type not already present, then rebuilds the filter; First throws if the
        /// subscription is not registered.
        /// </summary>
        public void AddObjectType(IEventSubscription relatedSubscription, IEnumerable<Type> objectTypes)
        {
            lock (_lock)
            {
                var analyzeData = _subscriptions.First(x => x.Key == relatedSubscription).Value;
                foreach (var objectType in objectTypes)
                {
                    analyzeData.AddObjectType(objectType);
                }

                RefreshFilter();
            }
        }

        /// <summary>
        /// Removes each listed object type and rebuilds the filter. Emptying the list makes
        /// IsObjectAcceptable reject every event for this subscription.
        /// </summary>
        public void RemoveObjectType(IEventSubscription relatedSubscription, IEnumerable<Type> objectTypes)
        {
            lock (_lock)
            {
                var analyzeData = _subscriptions.First(x => x.Key == relatedSubscription).Value;
                foreach (var objectType in objectTypes)
                {
                    analyzeData.RemoveObjectType(objectType);
                }
                
                RefreshFilter();
            }
        }
    }
}
