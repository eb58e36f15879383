/*
 * Streams analytics frames for one channel from a WebSocket reader to a consumer through a
 * one-slot message channel. The reader calls OnNewFrame for each frame, which builds a
 * VideoMessage (its analytics converted to client types and stored in Tag) and adds it to the
 * image queue. PushMessagesAsync drains that queue into the channel exposed as Messages.
 * ConnectAsync starts both loops, and Dispose stops them through Close. The same image queue also
 * feeds the time corrector inside the synchronizer, so queued frames count as delay.
 */
using TelreRex.Analytics.SDK;
using TelreRex.Client.SDK;
using TelreRex.Play;
using TelreRex.Play.Decoding;
using TelreRex.Play.Rendering;
using TelreRex.Play.Video;
using TelreRex.UICommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.AnalyticsServer;
using System.Threading.Channels;
public sealed class AnalyticsChannelSubscription : IChannelInteraction, IDisposable
{
    private readonly TelreRexImageQueue _imageQueue = new();
    private readonly Lifetime _lifetime = new();
    /// <summary>
    /// With capacity 1 and FullMode.Wait, WriteAsync waits until the consumer reads the previous
    /// message, so at most one message is pending and any backlog stays in the image queue.
    /// SingleReader and SingleWriter match the one push loop and one consumer.
    /// </summary>
    private readonly Channel<ChannelMessage> _messages = System.Threading.Channels.Channel.CreateBounded<ChannelMessage>(
        new BoundedChannelOptions(1)
        {
            SingleReader = true, SingleWriter = true, AllowSynchronousContinuations = false,
            FullMode = BoundedChannelFullMode.Wait
        });
    /// <summary>
    /// Wraps the clock-based synchronizer with a NoDelayTimeCorrector that measures the backlog of
    /// _imageQueue.
    /// </summary>
    private readonly CatchingSynchronizer _realTimeSynchronizer;
    private WebSocketReader Reader { get; }
    private AnalyticsChannel Channel { get; set; }
    private Uri Uri { get; }
    private ServerUser User { get; }
    public bool UseSubstream { get; set; }
    public bool UseOnlyKeyFrames { get; set; }
    public bool IsRequestingAudio { get; set; }
    public bool IsOnTimerDemand { get; }
    public int FramePeriod { get; }
    public ITimeSynchronizer<IVideoMessage> TimeSynchronizer => _realTimeSynchronizer;

    public AnalyticsChannelSubscription(ClockBasedRealtimeSynchronizer realTimeSynchronizer
        , AnalyticsChannel channel, Uri uri, ServerUser user)
    {
        // CreateTimeCorrector reads _imageQueue here, which is safe because field initializers run
        // before the constructor body.
        _realTimeSynchronizer = new CatchingSynchronizer(realTimeSynchronizer ?? throw new ArgumentNullException(nameof(realTimeSynchronizer)), CreateTimeCorrector());
        Channel = channel ?? throw new ArgumentNullException(nameof(channel));
        Uri = uri ?? throw new ArgumentNullException(nameof(uri));
        User = user ?? throw new ArgumentNullException(nameof(user));

        // Throws InvalidCastException if the channel's server is not an AnalyticsServer. The
        // reader authenticates with the JWT bearer when the server's API version supports it,
        // otherwise with the user's credentials.
        var analyticsServer = (AnalyticsServer) channel.Server;
        Reader = analyticsServer.ApiVersion.IsWebSocketByJwtSupported()
            ? new WebSocketReader(Uri, analyticsServer.Bearer)
            : new WebSocketReader(Uri, User);
                
        UseSubstream = true;
    }

    private ITimeCorrector CreateTimeCorrector()
    {
        return new NoDelayTimeCorrector(_imageQueue);
    }

    /// <summary>
    /// When the queue is empty, the loop polls every 1 ms. It ends only when the token is
    /// cancelled, through an OperationCanceledException from WriteAsync or Delay. The finally block
    /// completes the writer so readers of Messages see the end of the stream.
    /// </summary>
    private async Task PushMessagesAsync(CancellationToken cancellationToken)
    {
        var channelWriter = _messages.Writer;
        try
        {
            while(true)
            {
                while (TryGetNextMessage(out var message) && message != null)
                {
                    await channelWriter.WriteAsync(message, cancellationToken).ConfigureAwait(false);
                }
                
                await Task.Delay(1, cancellationToken).ConfigureAwait(false);
            }
        }
        finally
        {
            channelWriter.Complete();
        }
    }
        
    public void SetTimerDemand(int sec)
    {
        //nop
    }

    public async Task<IConnectionReport> ConnectAsync(ChannelConnectionInfo connectionInfo, CancellationToken cancellationToken)
    {
        try
        {
            await Task.CompletedTask;
            // Neither task is awaited, so ConnectAsync reports success once both are scheduled.
            // Exceptions raised inside the loops do not reach the catch below.
            Task.Run(()=>PushMessagesAsync(_lifetime.Token), _lifetime.Token).GetAwaiter();
            // Objects of class Unknown are excluded from the stream. Reading stops on the caller's
            // token, while the push loop above stops on the lifetime token.
            Task.Run(()=> Reader.ReadAsync(Channel.ChannelID, new IncludeExcludeRule<Analytics.SDK.ObjectClassType>{ Exclude = new List<Analytics.SDK.ObjectClassType> {Analytics.SDK.ObjectClassType.Unknown}}, OnNewFrame, cancellationToken).ConfigureAwait(true), _lifetime.Token).GetAwaiter();
        }
        catch(Exception e)
        {
            Console.WriteLine(e);
            return new ErrorSocketConnectReport();
        }

        return new SuccessSocketConnectReport();
    }

    private void OnNewFrame(Analytics.SDK.FrameResponseObject frame)
    {
        _imageQueue.TryAdd(GetVideoMessage(frame, Channel));
    }

    public void Dispose()
    {
        Close();
    }

    /// <summary>
    /// The reader is disposed first so no new frames arrive. Cancelling the lifetime then stops the
    /// push loop, after which the queue and any message still in the channel are discarded and the
    /// synchronizer is reset.
    /// </summary>
    private void Close()
    {
        Reader.Dispose();
        OnDisconnected();
        _imageQueue.Clear();
        //flush 
        while (Messages.TryRead(out _)) { }
        TimeSynchronizer.Reset();
    }

    private void OnDisconnected()
    {
        _lifetime.Dispose();
    }

    public bool IsMessageValid(ChannelMessage message)
    {
        return true;
    }

    public ChannelReader<ChannelMessage> Messages => _messages.Reader;
        
    /// <summary>
    /// GetCodecType throws for codecs it does not map, and that exception leaves OnNewFrame inside
    /// the reader's callback.
    /// </summary>
    private static VideoMessage GetVideoMessage(Analytics.SDK.FrameResponseObject obj, IServerChannel channel)
    {
        return new VideoMessage
        {
            ChannelID = obj.ChannelID,
            Server = channel.Server.Marker,
            IsKeyFrame = obj.Image.IsKeyFrame,
            KeyFrameIdx = obj.Image.KeyFrameIdx,
            IsInvertedColors = obj.Image.IsInvertedColors,
            Timestamp = obj.Timestamp,
            Data = obj.Image.Data.FromBytes(),
            Tag = Convert(obj, channel),
            ImageCodecType = GetCodecType(obj.Image.ImageCodecType)
        };
    }

    private static Client.SDK.AnalyticsObject CreateObject(BaseAnalyticsObject ao)
    {
        return new Client.SDK.AnalyticsObject()
        {
            BoundingBox = ao.BoundingBox,
            ClassConfidence = ao.ClassConfidence,
            ClassType = ObjectClassTypesConverter.Convert(ao.ClassType),
            ID = ao.ID,
            Trajectory = new Client.SDK.ObjectTrajectory()
            {
                Trajectory = ao.Trajectory.Trajectory,
                Distance = ao.Trajectory.Distance,
                Lifetime = ao.Trajectory.Lifetime,
                Speed = ao.Trajectory.Speed
            }
        };
    }

    private static Client.SDK.FrameResponseObject Convert(Analytics.SDK.FrameResponseObject obj, IServerChannel channel)
    {
        return new Client.SDK.FrameResponseObject
        {
            ChannelID = obj.ChannelID,
            WasProcessed = obj.WasProcessed,
            Timestamp = obj.Timestamp,
            Events = ConvertEvents(obj.Events, channel)
                .ToList(),
            Objects = obj.Objects
                .Where(x => x.Trajectory != null)
                .Where(x => x.ID != Guid.Empty)
                .Select(CreateObject)
                .ToList()
        };
    }

    private static IEnumerable<Client.SDK.AnalyticsEvent> ConvertEvents(IEnumerable<Analytics.SDK.AnalyticsEvent> events,
        IServerChannel channel)
    {
        foreach (var sdkEvent in events)
        {
            var e = AnalyticsTypesBuilder.CreateEvent(sdkEvent, channel.Marker, channel.Server.Marker);
            // Enumeration stops at the first event the builder cannot map, so later events in the
            // same frame are omitted too.
            if (e is UnknownAnalyticsEvent)
                break;
            e.Region = sdkEvent.Region;
            e.Timestamp = sdkEvent.Timestamp;
            yield return e;
        }
    }

    private static Play.Decoding.ImageCodecType GetCodecType(Analytics.SDK.ImageCodecType codecType)
    {
        return codecType switch
        {
            Analytics.SDK.ImageCodecType.Jpeg => Play.Decoding.ImageCodecType.Jpeg,
            Analytics.SDK.ImageCodecType.H264 => Play.Decoding.ImageCodecType.H264,
            Analytics.SDK.ImageCodecType.JpegDiff => Play.Decoding.ImageCodecType.JpegDiff,
            Analytics.SDK.ImageCodecType.UncompressedImageDiff => Play.Decoding.ImageCodecType.UncompressedImageDiff,
            _ => throw new ArgumentOutOfRangeException()
        };
    }

    private bool TryGetNextMessage(out ChannelMessage message)
    {
        if (_imageQueue.TryTake(out var img))
        {
            message = img;
            return true;
        }

        message = null;
        return false;
    }
}
