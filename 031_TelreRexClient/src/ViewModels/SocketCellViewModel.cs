/*
 * Cell view model for an analytics real-time player. It forwards each rendered frame to the base
 * frame and debug views, then turns the analytics response attached to the frame into overlay
 * drawables. The overlays live in one list handed to a CompositeDrawable. Update removes entries
 * that are no longer actual at the response timestamp, adds boxes, trajectories and events, and
 * then invalidates the composite. SetPlayer sets the player, Subscribe starts it, Unsubscribe
 * stops it, and Clear detaches it before the base state is cleared.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Catel.Data;
using Catel.MVVM;
using JetBrains.Annotations;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Services.BackgroundTaskService;
using TelreRex.ClientCore.ViewModels;
using TelreRex.Play;
using TelreRex.Play.Rendering;

namespace TelreRex.Client.ViewModels;

public class SocketCellViewModel : VideoCellBaseViewModel
{
    /// <inheritdoc />
    public SocketCellViewModel(VideoCell videoCell, IAppOptions appOptions, ITitleOptions titleOptions, IVideoOptions videoOptions, IViewModelFactory viewModelFactory, IChannelsProvider channelsProvider, IBackgroundTaskService backgroundTaskService, IChannelDisplaySettingsService channelDisplaySettingsService, IVideoModesService videoModesService, IServerProvider serverProvider) : base(videoCell, appOptions, titleOptions, videoOptions, viewModelFactory, channelsProvider, backgroundTaskService, channelDisplaySettingsService, videoModesService)
    {
        ServerProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));

        // The _drawables initializer has already run at this point, so the composite receives the
        // list that Update later changes.
        Drawables = new CompositeDrawable(_drawables);
    }

    public CompositeDrawable Drawables
    {
        get => GetValue<CompositeDrawable>(CompositeDrawableProperty);
        private init => SetValue(CompositeDrawableProperty, value);
    }

    public static readonly PropertyData CompositeDrawableProperty = RegisterProperty<SocketCellViewModel, CompositeDrawable>(x => x.Drawables);

    private AnalyticsRealTimePlayer RtPlayer { get; set; }

    private IServerProvider ServerProvider { get; }

    public ServerDetailedState ServerDetailedState => GetDetailedState();

    private ServerDetailedState GetDetailedState()
    {
        // Always reports Connected; no server state is read.
        return ServerDetailedState.Connected;
    }

    public override void SetPlayer(IVideoPlayer player)
    {
        if (RtPlayer == player)
        {
            return;
        }

        // Stops the old player before it is replaced.
        if (Channel is {})
        {
            Unsubscribe();
        }

        if (player is null)
        {
            SetChannel(null);
            RtPlayer = null;

            return;
        }

        // A player that is not an AnalyticsRealTimePlayer makes this cast throw
        // InvalidCastException.
        RtPlayer = (AnalyticsRealTimePlayer)player;
        SetChannel(RtPlayer.Channel);
    }

    private readonly List<LifetimeDrawable> _drawables = new();

    public override void Update(FrameRenderingData<BitmapSource> data)
    {
        CurrentFrame.Update(data);
        DebugInfoViewModel.Update(data);

        if (data.Tag is FrameResponseObject obj)
        {
            // An unprocessed response leaves the current overlays as they are and does not
            // invalidate.
            if (!obj.WasProcessed)
            {
                return;
            }

            // Drawables that are not actual at this response's timestamp are dropped before this
            // frame's objects and events are added.
            _drawables.RemoveAll(x => !x.IsActual(obj.Timestamp));

            foreach (var o in obj.Objects)
            {
                if (o.Trajectory?.Trajectory is {})
                {
                    var trajectoryDrawable = new LifetimeDrawable(new TrajectoryDrawable(o.Trajectory?.Trajectory));
                    _drawables.Add(trajectoryDrawable);
                }

                var objectName = ObjectTypeDefaultNames.GetName(o.ClassType);

                var drawable = new LifetimeDrawable(new ObjectDrawable(objectName, o.BoundingBox));
                _drawables.Add(drawable);
            }

            foreach (var evt in obj.Events)
            {
                if (ExcludeEventTypes.IsNotAccepted(evt))
                {
                    continue;
                }

                var eventName = EventTypeDefaultNames.GetName(evt);

                // Each event drawable ends five seconds after the event's own timestamp; object
                // and trajectory drawables get no explicit end time.
                var eventDrawable = new LifetimeDrawable(new EventDrawable(evt.ID, eventName, evt.Region),
                    evt.Timestamp.AddSeconds(5));
                _drawables.Add(eventDrawable);
            }

            Drawables.Invalidate();
        }
        else
        {
            // Frames without a response clear the overlays once; Invalidate runs only when
            // something was actually removed.
            if (_drawables.Count > 0)
            {
                _drawables.Clear();
                Drawables.Invalidate();
            }
        }
    }

    #region Drawables

    protected override Snapshot<BitmapSource> GetFrameSnapshot()
    {
        return RtPlayer.GetFrameSnapshot();
    }

    #endregion

    protected override void StartAudio()
    {
        // no audio in analytics
    }

    protected override void StopAudio()
    {
        // no audio in analytics
    }

    protected override void Unsubscribe()
    {
        RtPlayer?.Stop();
    }

    protected override void Subscribe()
    {
        if (RtPlayer is null)
        {
            return;
        }

        // The processing parameters are refreshed before the player starts.
        UpdateProcessingParameters();

        RtPlayer.Start(this, this);
    }

    #region IVideoCellViewModel Members

    public void StopDecode()
    {
        RtPlayer?.SuspendFromWidget();
    }

    public void StartDecode()
    {
        RtPlayer?.UnsuspendFromWidget();
    }

    #endregion

    public override void Clear()
    {
        // Setting a null player stops the current one and clears the channel before the base state
        // is reset.
        SetPlayer(null);
        base.Clear();
    }
}
