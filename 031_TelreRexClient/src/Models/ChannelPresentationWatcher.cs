using TelreRex.Client.SDK;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace TelreRex.Client.Models;

/// <summary>
/// Keeps presentation items in step with the server channels that share their marker.
/// _localChannels holds the server channels being followed, and each one is subscribed exactly
/// while it is in that list.
/// </summary>
public class ChannelPresentationWatcher : IChannelPresentationWatcher
{
    private readonly object _lock = new object();

    private readonly IList<IServerChannel> _localChannels = new List<IServerChannel>();

    public ChannelPresentationWatcher(IChannelsProvider channelsProvider, IAnalyticsLinkService linkService)
    {
        ChannelsProvider = channelsProvider ?? throw new ArgumentNullException(nameof(channelsProvider));
        LinkService = linkService ?? throw new ArgumentNullException(nameof(linkService));
    }

    private IChannelsProvider ChannelsProvider { get; }
    private IAnalyticsLinkService LinkService { get; }
    private IReadOnlyCollection<IChannelPresentation> WatchingChannels { get; set; }

    public void Watch(IReadOnlyCollection<IChannelPresentation> channels)
    {
        // Watch may be called only once. Dispose does not reset this, so an instance cannot be
        // reused.
        if (WatchingChannels != null)
            throw new InvalidOperationException("Double Watch() call!");
        WatchingChannels = channels ?? throw new ArgumentNullException(nameof(channels));

        foreach (var c in WatchingChannels)
            AddChannelInLocalCollection(c);

        if (WatchingChannels is INotifyCollectionChanged watchingNotifier)
            watchingNotifier.CollectionChanged += OnWatchingChannelsCollectionChanged;
        ((INotifyCollectionChanged)ChannelsProvider.AllChannels).CollectionChanged += OnChannelsCollectionChanged;
        LinkService.IsAnalyzingChanged += LinkService_IsAnalyzingChanged;
    }

    private void LinkService_IsAnalyzingChanged(object sender, Marker analyzerSourceMarker)
    {
        var analyzedChannels = GetMatchingChannels(analyzerSourceMarker);
        foreach (var c in analyzedChannels)
            UpdateChannel(c);
    }

    private void OnChannelsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
        case NotifyCollectionChangedAction.Add:
            // A new server channel is followed only if some presentation shows its marker.
            foreach (IServerChannel i in e.NewItems)
            {
                // This does not check whether the channel is already followed, so a duplicate
                // marker could subscribe twice.
                if (GetWatchingChannels(i).Any())
                    AddChannelInLocalCollection(i);
            }
            break;

        case NotifyCollectionChangedAction.Remove:
            foreach (IServerChannel i in e.OldItems)
            {
                var matchingChannels = GetMatchingChannels(i.Marker);
                foreach (var m in matchingChannels)
                    RemoveChannelInLocalCollection(m);
            }
            break;

        case NotifyCollectionChangedAction.Reset:
            ResetCollection();
            break;

        case NotifyCollectionChangedAction.Replace:
        // Replace and Move are ignored, so replaced items are not picked up until a Reset.
        case NotifyCollectionChangedAction.Move:
            break;

        default:
            // Any action not handled above throws.
            throw new ArgumentOutOfRangeException();
        }
    }

    private void OnWatchingChannelsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
        case NotifyCollectionChangedAction.Add:
            foreach (IChannelPresentation i in e.NewItems)
            {
                // Skips markers that are already followed, so two presentations with the same
                // marker share one subscription.
                var followedChannels = GetMatchingChannels(i.Marker);
                if (followedChannels.Count == 0)
                    AddChannelInLocalCollection(i);
                else
                    foreach (var m in followedChannels)
                        UpdateChannel(m);
            }
            break;

        case NotifyCollectionChangedAction.Remove:
            foreach (IChannelPresentation i in e.OldItems)
            {
                if (WatchingChannels.Any(c => c.Marker == i.Marker))
                    continue;
                var matchingChannels = GetMatchingChannels(i.Marker);
                foreach (var m in matchingChannels)
                    RemoveChannelInLocalCollection(m);
            }
            break;

        case NotifyCollectionChangedAction.Reset:
            ResetCollection();
            break;

        case NotifyCollectionChangedAction.Replace:
        case NotifyCollectionChangedAction.Move:
            break;

        default:
            throw new ArgumentOutOfRangeException();
        }
    }

    private IReadOnlyList<IServerChannel> GetMatchingChannels(Marker marker)
    {
        lock (_lock)
        {
            // Returns a copy, so callers can remove items while they loop over the result.
            return _localChannels.Where(c => c.Marker == marker).ToArray();
        }
    }

    private void AddChannelInLocalCollection(IServerChannel channel)
    {
        if (channel == null) throw new ArgumentNullException(nameof(channel));
        lock (_lock)
        {
            _localChannels.Add(channel);
            // Pushes the current state before subscribing, so presentations start out filled in.
            UpdateChannel(channel);

            channel.PropertyChanged += ChannelOnPropertyChanged;
        }
    }

    private void RemoveChannelInLocalCollection(IServerChannel channel)
    {
        if (channel == null) throw new ArgumentNullException(nameof(channel));
        lock (_lock)
        {
            channel.PropertyChanged -= ChannelOnPropertyChanged;

            // Every presentation with this marker is cleared before the channel is dropped, so no
            // presentation keeps a reference to a removed channel.
            var watchingChannels = GetWatchingChannels(channel);
            foreach (var c in watchingChannels)
            {
                c.IsAnalyzing = false;
                c.IsAnalyticsSource = false;
                c.SetChannel(null);
            }


            _localChannels.Remove(channel);
        }
    }

    private void ChannelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        bool changeInterestModified = e.PropertyName == nameof(IServerChannel.IsEnabled)
                                   || e.PropertyName == nameof(IServerChannel.Name)
                                   || e.PropertyName == nameof(IServerChannel.IsNoSignal)
                                   || e.PropertyName == nameof(IServerChannel.IsAdam);

        if (changeInterestModified)
        {
            UpdateChannel((IServerChannel)sender);
        }
    }

    private void UpdateChannel(IServerChannel channel)
    {
        if (channel == null) throw new ArgumentNullException(nameof(channel));

        var watchingChannels = GetWatchingChannels(channel);
        foreach (var c in watchingChannels)
        {
            c.SetChannel(channel);
            c.IsAnalyzing = LinkService.IsAnalyzing(channel);
            c.IsAnalyticsSource = channel is IAnalyzer && channel.CanRealtimeVideo;
            c.Modules = LinkService.GetChannelModules(channel);
        }
    }

    private IReadOnlyList<IChannelPresentation> GetWatchingChannels(IServerChannel channel)
    {
        // This is not under _lock. It reads the collection passed to Watch, so it throws if Watch
        // has not been called yet.
        return WatchingChannels.Where(c => c.Marker == channel.Marker).ToList();
    }

    private void ResetCollection()
    {
        lock (_lock)
        {
            // The lock is taken again inside nested calls. C# locks allow the same thread to
            // re-enter, so this does not deadlock.
            ClearLocalCollection();
            foreach (var c in WatchingChannels)
                AddChannelInLocalCollection(c);
        }
    }

    private void ClearLocalCollection()
    {
        lock (_lock)
        {
            foreach (var c in _localChannels.ToArray())
                RemoveChannelInLocalCollection(c);
        }
    }

    private void AddChannelInLocalCollection(IChannelPresentation channel)
    {
        // ToList takes a snapshot before searching, so the lookup runs over a fixed list. Only the
        // first channel with the marker is followed.
        var localChanel = ChannelsProvider.AllChannels
                                          .ToList()
                                          .FirstOrDefault(c => c.Marker == channel.Marker);
        if (localChanel != null)
        {
            AddChannelInLocalCollection(localChanel);
        }
    }

    public void Dispose()
    {
        if (WatchingChannels is INotifyCollectionChanged watchingNotifier)
            watchingNotifier.CollectionChanged -= OnWatchingChannelsCollectionChanged;
        if (ChannelsProvider.AllChannels is INotifyCollectionChanged allChannelsNotifier)
            allChannelsNotifier.CollectionChanged -= OnChannelsCollectionChanged;
        LinkService.IsAnalyzingChanged -= LinkService_IsAnalyzingChanged;
        // Unsubscribing first stops new events from adding channels back after they are cleared.
        ClearLocalCollection();
    }
}
