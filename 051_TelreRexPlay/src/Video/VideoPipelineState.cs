/*
 * Records which video message sits at each pipeline stage and stamps each frame's statistics with
 * times from the supplied clock. The decode loop calls ReceivedFrameFromSource,
 * NextFreeBlockReceived and FrameDecoded in that order; the render loop calls
 * DecodedFrameReceived, BeforeRenderActionsCompleted, FrameResized and FrameRendered. The reset
 * methods clear a stage when its frame is dropped. FrameDecoded adds the message to a queue and a
 * counter and DecodedFrameReceived removes it, so together they follow frames waiting between the
 * two loops.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using JetBrains.Annotations;

namespace TelreRex.Play.Video;

public class VideoPipelineState
{
public IVideoMessage DecodingFrame { get; private set; }

public IVideoMessage FirstDecodedFrame
{
    get
    {
        return _decodedFrames.TryPeek (out IVideoMessage msg) ? msg : null;
    }
}

public IVideoMessage LastDecodedFrame { get; private set; }

public IVideoMessage BeforeRenderFrame { get; private set; }

public IVideoMessage RenderingFrame { get; private set; }

public IVideoMessage LastRenderedFrame { get; private set; }

/// <summary>
/// Changed through Interlocked because the decode and render loops update it from different
/// threads.
/// </summary>
private int _decodedFramesBufferCount;

private readonly ConcurrentQueue<IVideoMessage> _decodedFrames = new ();

private ICurrentTimeProvider TimeProvider { get; }

internal VideoPipelineState ([NotNull] ICurrentTimeProvider timeProvider)
{
    TimeProvider = timeProvider ?? throw new ArgumentNullException (nameof (timeProvider));
}

public DecodingStatistic GetEmptyDecodingStatistic ()
{
    return new DecodingStatistic
           {
               StartDecodingPipelineTime = TimeProvider.Now,
           };
}

public RenderingStatistic GetEmptyRenderingStatistic ()
{
    return new RenderingStatistic
           {
               StartRendering = TimeProvider.Now,
           };
}

public void NextFreeBlockReceived (DecodingStatistic frameStatistic)
{
    frameStatistic.FreeBlockReceivedTime = TimeProvider.Now;
    // Records how many decoded frames were waiting for rendering when this block was obtained.
    frameStatistic.DecodedFramesBuffer = _decodedFramesBufferCount;
}

public void ReceivedFrameFromSource (IVideoMessage frame, DecodingStatistic frameStatistic)
{
    DecodingFrame = frame;
    frameStatistic.ReceiveVideoMessageFromSourceTime = TimeProvider.Now;
}

public void FrameDecoded (DecodingStatistic frameStatistic)
{
    IVideoMessage msg = DecodingFrame;
    LastDecodedFrame = msg;
    _decodedFrames.Enqueue (msg);
    DecodingFrame = null;
    frameStatistic.FrameDecodedTime = TimeProvider.Now;
    Interlocked.Increment (ref _decodedFramesBufferCount);
}

public void DecodedFrameReceived (IVideoMessage frame, RenderingStatistic frameStatistic)
{
    _decodedFrames.TryDequeue (out _);
    BeforeRenderFrame = frame;
    Interlocked.Decrement (ref _decodedFramesBufferCount);
    frameStatistic.ReceivedDecodedFrameTime = TimeProvider.Now;
}

public void FrameResized (RenderingStatistic frameStatistic)
{
    frameStatistic.FrameResizedTime = TimeProvider.Now;
}

public void BeforeRenderActionsCompleted (RenderingStatistic frameStatistic)
{
    IVideoMessage msg = BeforeRenderFrame;
    // If the frame was reset meanwhile, no stage change or timestamp is recorded.
    if ( msg == null )
    {
        return;
    }

    RenderingFrame = msg;
    BeforeRenderFrame = null;
    frameStatistic.BeforeRenderActionsCompletedTime = TimeProvider.Now;
}

public void FrameRendered (RenderingStatistic frameStatistic)
{
    LastRenderedFrame = RenderingFrame;
    RenderingFrame = null;
    frameStatistic.RenderTime = TimeProvider.Now;
}

public void ResetRenderingState ()
{
    BeforeRenderFrame = null;
    RenderingFrame = null;
}

public void ResetDecodingState ()
{
    DecodingFrame = null;
}
}
