/*
 * Draws live analytics detections over a camera view. CameraAnalyticsOverlay resolves its services
 * from the dependency resolver and subscribes to new events; each analytics event from a video
 * server source becomes a track, added on the scheduler captured at construction. Draw(date) drops
 * expired tracks, replays each track's due nodes into rectangle drawables and invalidates the
 * composite only when something changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Catel.IoC;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.ViewModels;

public abstract class BaseAnalyticsOverlay : NotifyObject
{
    public CompositeDrawable? Drawables { get; protected set; }
    protected IServerChannel? Channel { get; set; }
    protected bool IsSubscribed { get; set; }
    public abstract void Draw(DateTime date);
    public abstract void SetChannel(IServerChannel channel);

    /// <summary>
    /// Requires Drawables to be set; CameraAnalyticsOverlay sets it in its constructor.
    /// </summary>
    protected void Redraw()
    {
        Drawables!.Invalidate();
    }
}

public class CameraAnalyticsOverlay : BaseAnalyticsOverlay, IDisposable
{
    /// <summary>
    /// Captures the synchronization context current at construction, so the overlay must be created
    /// on a thread that has one; with none, FromCurrentSynchronizationContext throws.
    /// </summary>
    private readonly TaskFactory _uiTaskFactory = new(TaskScheduler.FromCurrentSynchronizationContext());

    private IAnalyticsChannelProvider? AnalyticsChannelProvider { get; }
    private List<IEventTrack> Tracks { get; } = new();
    private IAnalyticsEventSource? EventSource { get; }
    private IEventSubscription? EventSubscription { get; }
    private IAnalyticsEventsFactory? AnalyticsEventsFactory { get; }
    private bool HasChanges { get; set; }

    /// <summary>
    /// List behind Drawables; the methods here edit it and then call Redraw to invalidate the
    /// composite.
    /// </summary>
    private readonly List<IDrawable> _drawables = new();


    public CameraAnalyticsOverlay()
    {
        Drawables = new CompositeDrawable(_drawables);
        var services = this.GetDependencyResolver();

        AnalyticsChannelProvider = services.Resolve<IAnalyticsChannelProvider>() ?? throw new ArgumentNullException(nameof(AnalyticsChannelProvider));
        EventSource = services.Resolve<IAnalyticsEventSource>() ?? throw new ArgumentNullException(nameof(EventSource));
        AnalyticsEventsFactory = services.Resolve<IAnalyticsEventsFactory>() ?? throw new ArgumentNullException(nameof(AnalyticsEventsFactory));

        EventSubscription = EventSource.CreateSubscription(AnalyticsChannelProvider);
        EventSubscription.NewEvent += OnNewEvent;
    }

    public override void Draw(DateTime date)
    {
        HasChanges = false;
        if (Tracks.Count is 0)
        {
            return;
        }

        DeleteOldest(date);
        // Each track dequeues every node whose time is not after date, and each dequeue replaces
        // that track's drawable, so only the latest due node stays visible. Example: nodes at 1s,
        // 2s and 5s with date 3s dequeue the first two and leave 5s queued.
        foreach (var track in Tracks.ToList())
        {
            while (track.Nodes.Count > 0)
            {
                var trackNode = track.Nodes.Peek();
                if (date < trackNode.Time)
                {
                    break;
                }
                AddDrawable(track);
                HasChanges = true;
            }
        }
        
        if (HasChanges)
        {
            Redraw();
        }
    }

    /// <summary>
    /// Removes the track's current drawable before dequeuing; only a TrackRectNode on a
    /// GenericTrack adds a new one, so any other node type just clears it.
    /// </summary>
    private void AddDrawable(IEventTrack track)
    {
        _drawables.RemoveAll(x => x is ChannelAnalyticsEventDrawable drawable && track.ID == drawable.ID);
        if (track.Nodes.Dequeue() is TrackRectNode node)
        {
            if (track is GenericTrack genericTrack)
            {
                var eventDrawable = new ChannelAnalyticsEventDrawable(track.ID, genericTrack.Description, node.Region); 
                _drawables.Add(eventDrawable);
            }    
        }
    }

    private void DeleteOldest(DateTime date)
    {
        // Iterates a copy because expired tracks are removed from Tracks inside the loop; the cast
        // holds because AddTrack only adds GenericTrack.
        foreach (var track in Tracks.Cast<GenericTrack>().ToList())
        {
            track.UpdateTime(date);
            if (date >= track.DeletedTime)
            {
                HasChanges = true;
                Tracks.Remove(track);
                _drawables.RemoveAll(x => x is ChannelAnalyticsEventDrawable drawable && track.ID == drawable.ID);
            }
        }
    }

    /// <summary>
    /// Stores the channel on every call, but event types and the channel marker are registered only
    /// on the first call with a non-null channel.
    /// </summary>
    public override void SetChannel(IServerChannel channel)
    {
        Channel = channel;
        if (Channel is null || IsSubscribed)
            return;
        IsSubscribed = true;
        InitializeEventTypes(KnownEventTypes.GoodEventTypes);
        AnalyticsChannelProvider.Track(Channel.Marker, Channel.Name);
    }

    private void InitializeEventTypes(IReadOnlyList<Type> eventTypes)
    {
        foreach (var eventType in eventTypes)
        {
            AddEventType(eventType);
        }
    }

    private void UninitializeEventTypes(IReadOnlyList<Type> eventTypes)
    {
        foreach (var eventType in eventTypes)
        {
            RemoveEventType(eventType);
        }
    }

    private void AddEventType(Type eventType)
        => AnalyticsChannelProvider.Track(eventType, SourceTypeAnalytics.Record);

    private void RemoveEventType(Type eventType)
        => AnalyticsChannelProvider.Untrack(eventType, SourceTypeAnalytics.Record);

    /// <summary>
    /// Ignores anything that isn't an AnalyticsEvent from a video server marker. After awaiting
    /// with ConfigureAwait(false) the code may be on a pool thread, so adding the track and
    /// redrawing go through the captured scheduler.
    /// </summary>
    private async void OnNewEvent(object? sender, MarkerEvent? ev)
    {
        if (ev is not AnalyticsEvent analyticsEvent)
            return;
        if (!analyticsEvent.OriginalSource.IsVideoServerMarker())
            return;

        var eventViewModel = await AnalyticsEventsFactory!.GetEventViewModelAsync(analyticsEvent, context: Models.Analytics.EventContext.Realtime, CancellationToken.None).ConfigureAwait(false);
        await _uiTaskFactory.StartNew(() =>
        {
            AddTrack(eventViewModel);
            Redraw();
        }).ConfigureAwait(false);
    }

    private void AddTrack(AnalyticsEventViewModel ev)
    {
        // Each track gets a three-second span; DeleteOldest removes it once date reaches its
        // DeletedTime.
        Tracks.Add(new GenericTrack(ev, TimeSpan.FromSeconds(3)));
    }

    /// <summary>
    /// Unregisters the event types and channel marker, clears drawables, disposes the provider,
    /// then detaches from and disposes the subscription.
    /// </summary>
    public void Dispose()
    {
        UninitializeEventTypes(KnownEventTypes.GoodEventTypes);
        _drawables.Clear();
        if (Channel is not null)
        {
            AnalyticsChannelProvider.Untrack(Channel.Marker);
        }
        AnalyticsChannelProvider.Dispose();
        EventSubscription!.NewEvent -= OnNewEvent;
        EventSubscription?.Dispose();
        Channel = null;
    }
}
