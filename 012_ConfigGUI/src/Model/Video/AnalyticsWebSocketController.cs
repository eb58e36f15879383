using System;
using System.Threading;
using System.Threading.Tasks;
using ConfigGUI.ViewModel;
using TelreRex.Analytics.SDK;
using TelreRex.Play.Video;
using TelreRex.UICommon;

namespace ConfigGUI.Model.Video;

/// <summary>
/// The debug mode's player: shows the analytics server's processed stream of one channel (the
/// detectors' websocket) instead of the channel's source. Each frame goes through the base class's
/// pipeline, and the socket's state is reported as WebSocketStatus.
/// </summary>
public sealed class AnalyticsWebSocketController : RealtimeControllerBase
{
    private readonly WebSocketReader _reader;
    private readonly int _channelId;
    private readonly CancellationTokenSource _cts = new();
    private readonly VideoIndexFixer _indexFixer = new();
    private bool _pause;

    public override event EventHandler<IAudioMessage>? NewAudioPacket { add { } remove { } }

    public override event EventHandler? ConnectionFailed;

    public AnalyticsWebSocketController(WebSocketReader reader, int channelId, IVisualConnector visualLayer)
        : base(visualLayer)
    {
        _reader = reader ?? throw new ArgumentNullException(nameof(reader));
        _channelId = channelId;
    }

    public override bool Pause
    {
        get => _pause;
        set
        {
            _pause = value;
            if (_pause)
                _pipeline.Suspend();
            else
            {
                ClearFrames();
                _pipeline.Unsuspend();
            }
        }
    }

    public override void ProcessVideo()
    {
        _pipeline.Start(_visualLayer);
        TaskWatcher.BreakIfFailed(PlayVideoAsync(_cts.Token));
    }

    /// <summary>
    /// Reads until Dispose cancels it; a socket failure leaves the picture and reports the socket
    /// aborted.
    /// </summary>
    public override async Task PlayVideoAsync(CancellationToken cancellationToken)
    {
        IsOpen = true;
        ChangeStatus(ConnectionStatusType.WebSocketOpen, string.Empty);
        try
        {
            await Task.Run(() => _reader.ReadAsync(_channelId, null, OnNewFrame, cancellationToken), cancellationToken);
            ChangeStatus(ConnectionStatusType.WebSocketClosed, string.Empty);
        }
        catch (Exception e) when (cancellationToken.IsCancellationRequested)
        {
            ChangeStatus(ConnectionStatusType.WebSocketClosed, e.Message);
        }
        catch (Exception e)
        {
            ChangeStatus(ConnectionStatusType.WebSocketAborted, e.Message);
            ConnectionFailed?.Invoke(this, EventArgs.Empty);
        }
        finally
        {
            IsOpen = false;
        }
    }

    /// <summary>
    /// The message keeps the frame's key index, which VideoIndexFixer then numbers as for the
    /// video server's frames.
    /// </summary>
    private void OnNewFrame(FrameResponseObject frame)
    {
        var message = new VideoMessage(frame) { KeyFrameIdx = frame.Image.KeyFrameIdx };
        _indexFixer.Make(message);
        Enqueue(message);
    }

    public override void Dispose()
    {
        base.Dispose();
        _cts.Cancel();
        TaskWatcher.BreakIfFailed(_pipeline.StopAsync());
        ClearFrames();
        _reader.Dispose();
    }
}
