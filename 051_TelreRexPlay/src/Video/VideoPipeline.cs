/*
 * Runs a two-stage video pipeline: one background loop pulls raw messages, decodes them into
 * reusable blocks and queues them, and a second loop dequeues them, checks they are still current
 * and renders them. A fixed set of decode blocks circulates between a free channel, the decoded
 * channel and a single slot holding the last rendered frame, so decoding waits once every block is
 * in use. Start launches both loops; StopAsync cancels them, waits for both, then disposes every
 * pooled block. Snapshots and redraws read the last-rendered slot under its lock, and subclasses
 * supply the pool size and a step run before each render.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.Play.Decoding;
using TelreRex.Play.Rendering;
using TelreRex.Play.Tracing;

namespace TelreRex.Play.Video;

public abstract class VideoPipeline<TImage, TDec> : IVideoPipeline<TImage> where TDec : class, IFrameHandle, new ()
{
[NotNull, PublicAPI]
protected VideoPipelineState VideoPipelineState { get; } = new ( new MonotonicTimeProvider () );

[NotNull]
protected RenderingStatistic RenderingFrameStatistic { get; private set; } = new ();

protected CancellationToken LifeTimeToken { get; }

[NotNull]
private IFrameRenderer<TImage> FrameRenderer { get; }

[NotNull]
protected IRawFrameSource RawFrameSource { get; }

[NotNull]
private IDecoderService<TDec> DecoderService { get; }

/// <summary>
/// While suspended, the decode loop still takes messages and blocks but decodes nothing, and
/// afterwards waits for a key frame.
/// </summary>
private readonly SuspendableAsync _isSuspended = new ();

private readonly CancellationTokenSource _lifetime = new ();
/// <summary>
/// Both channels are unbounded, but only the DecodedBufferCapacity blocks made by CreateBuffer ever
/// circulate, which is what bounds the pipeline.
/// </summary>
private readonly Channel<TDec> _freeBlocksChannel = CreateVideoProcessingChannel<TDec> ();
private readonly Channel<StreamedDecodedFrameWrapper<TDec>> _decodedFramesChannel = CreateVideoProcessingChannel<StreamedDecodedFrameWrapper<TDec>> ();
/// <summary>
/// Holds the most recently rendered frame; its block stays out of the free pool until the next
/// rendered frame replaces it.
/// </summary>
private readonly ThreadSafeContainer<StreamedDecodedFrameWrapper<TDec>> _additionalBlock = new ();

private Task _renderProcess;
private Task _decodeProcess;
private bool _stopped;

/// <summary>
/// Synchronous continuations are disabled so a TryWrite does not run the waiting reader's
/// continuation on the writer's thread.
/// </summary>
private static Channel<T> CreateVideoProcessingChannel<T> ()
{
    return Channel.CreateUnbounded<T> (
        new UnboundedChannelOptions
        {
            SingleReader = true,
            SingleWriter = true,
            AllowSynchronousContinuations = false,
        });
}

protected VideoPipeline ([NotNull] IFrameRenderer<TImage> frameRenderer,
                         [NotNull] IDecoderService<TDec> decoderService,
                         [NotNull] IRawFrameSource rawFrameSource)
{
    Interlocked.Increment (ref TraceLifeObjectsCounter.VideoPipeLinesCount);
    FrameRenderer = frameRenderer ?? throw new ArgumentNullException (nameof (frameRenderer));
    DecoderService = decoderService ?? throw new ArgumentNullException (nameof (decoderService));
    RawFrameSource = rawFrameSource ?? throw new ArgumentNullException (nameof (rawFrameSource));
    LifeTimeToken = _lifetime.Token;
}

~VideoPipeline ()
{
    Interlocked.Decrement (ref TraceLifeObjectsCounter.VideoPipeLinesCount);
}

public void Suspend ()
{
    _isSuspended.Suspend ();
}

public void Unsuspend ()
{
    _isSuspended.Unsuspend ();
    OnUnsuspend ();
}

public void Start (IRenderTarget<TImage> renderTarget)
{
    // ReSharper disable MethodSupportsCancellation
    _decodeProcess = Task.Run (() => DecodeProcessAsync (LifeTimeToken), LifeTimeToken);
    // Passing LifeTimeToken to Task.Run means a loop does not start if the pipeline was already
    // stopped; both loops run until cancelled.
    _renderProcess = Task.Run (() => RenderProcessAsync (renderTarget, LifeTimeToken), LifeTimeToken);
}

public async Task StopAsync ()
{
    // Repeated calls return at once. The render loop is awaited and its renderer disposed before
    // the decode loop and decoder, and queues are drained only after both loops have ended, so no
    // loop writes to a channel while it is cleared.
    if ( _stopped )
    {
        return;
    }

    _stopped = true;
    _lifetime.Cancel ();
    await CloseRenderProcess ().ConfigureAwait (false);
    await CloseDecodeProcess ().ConfigureAwait (false);
    ClearQueues ();
    _additionalBlock.Dispose ();
    _lifetime.Dispose ();
    _isSuspended.Dispose ();
}

[CanBeNull]
public Snapshot<TImage> CreateVideoSnapshot (IRenderTarget<TImage> renderTarget)
{
    // The slot's lock is held while the picture is copied, so the render loop cannot swap out and
    // recycle this block mid-copy; the result is null when nothing has been rendered yet.
    ThreadSafeContainer<StreamedDecodedFrameWrapper<TDec>> lockedFrame = GetRenderedDecodedData ();
    using ( lockedFrame.Use () )
    {
        StreamedDecodedFrameWrapper<TDec> wrapper = lockedFrame.GetData ();
        if ( wrapper == null )
        {
            return null;
        }

        using IImageHolder<TImage> holder = CreateImageFromDecodedFrame (wrapper, FrameRenderer, renderTarget);
        return new Snapshot<TImage> (wrapper.RawFrame, holder.Image);
    }
}

public async Task ReDrawLastFrameAsync (IRenderTarget<TImage> renderTarget)
{
    ThreadSafeContainer<StreamedDecodedFrameWrapper<TDec>> lockedFrame = GetRenderedDecodedData ();
    using ( lockedFrame.Use () )
    {
        StreamedDecodedFrameWrapper<TDec> wrapper = lockedFrame.GetData ();
        // Only stream data is redrawn; a marker message left in the slot is ignored.
        if ( wrapper != null && wrapper.RawFrame.MessageType == ChannelMessageType.StreamData )
        {
            FrameRenderer.PrepareFrame (renderTarget, wrapper);
            await FrameRenderer.RenderOnTargetAsync (renderTarget, wrapper, LifeTimeToken).ConfigureAwait (false);
        }
    }
}

private ThreadSafeContainer<StreamedDecodedFrameWrapper<TDec>> GetRenderedDecodedData ()
{
    return _additionalBlock;
}

/// <summary>
/// Disposes queued decoded blocks, free blocks and the block in the last-rendered slot, then
/// empties the slot so later snapshots return null.
/// </summary>
private void ClearQueues ()
{
    while ( _decodedFramesChannel.Reader.TryRead (out StreamedDecodedFrameWrapper<TDec> wrapper) )
    {
        wrapper.DecodedFrame.Dispose ();
    }

    while ( _freeBlocksChannel.Reader.TryRead (out TDec freeBlock) )
    {
        freeBlock.Dispose ();
    }

    ThreadSafeContainer<StreamedDecodedFrameWrapper<TDec>> lockedData = GetRenderedDecodedData ();
    using ( lockedData.Use () )
    {
        StreamedDecodedFrameWrapper<TDec> frame = lockedData.GetData ();
        frame?.DecodedFrame.Dispose ();
        lockedData.SetData (null);
    }
}

protected abstract int DecodedBufferCapacity { get; }

protected abstract Task BeforeRenderAsync (IVideoMessage frame, CancellationToken cancellationToken);

protected virtual void OnUnsuspend ()
{
}

private void CreateBuffer ()
{
    // Runs at the start of the decode loop, so blocks exist only once Start has run; a capacity of
    // 3 creates three blocks.
    for ( int i = 0; i < DecodedBufferCapacity; ++i )
    {
        AddFreeBlock (new TDec ());
    }
}

private async Task DecodeProcessAsync (CancellationToken cancellationToken)
{
    CreateBuffer ();
    ChannelReader<TDec> freeBlocksChannel = _freeBlocksChannel.Reader;
    // Set while suspended; after unsuspending, non-key frames are dropped until a key frame
    // arrives, so decoding resumes from a key frame.
    bool needKeyFrame = false;
    while ( true )
    {
        // Every pass ends in the finally block: a built result goes to the decoded channel,
        // otherwise a taken block goes back to the free pool, also after continue and after
        // swallowed errors.
        TDec data = default;
        StreamedDecodedFrameWrapper<TDec> result = null;
        try
        {
            IVideoMessage frame = await RawFrameSource.GetNextFrameAsync (cancellationToken).ConfigureAwait (false);
            cancellationToken.ThrowIfCancellationRequested ();
            // Outdate-check markers skip decoding but still take a block and travel to the render
            // loop; the continue still runs the finally that queues them.
            if ( frame.MessageType == ChannelMessageType.OutdateStateChecking )
            {
                VideoPipelineState.ResetDecodingState ();
                data = await freeBlocksChannel.ReadAsync (cancellationToken).ConfigureAwait (false);
                result = new StreamedDecodedFrameWrapper<TDec> (frame, data);
                continue;
            }

            DecodingStatistic decodingFrameStatistic = VideoPipelineState.GetEmptyDecodingStatistic ();
            VideoPipelineState.ReceivedFrameFromSource (frame, decodingFrameStatistic);
            // Waits here while all blocks are in flight, which holds decoding to the render loop's
            // pace.
            data = await freeBlocksChannel.ReadAsync (cancellationToken).ConfigureAwait (false);
            VideoPipelineState.NextFreeBlockReceived (decodingFrameStatistic);
            if ( ! _isSuspended.IsSuspended )
            {
                if ( needKeyFrame && ! frame.IsKeyFrame )
                {
                    continue;
                }

                needKeyFrame = false;
                // A failed decode drops the frame, and the finally returns its block.
                if ( ! DecoderService.Process (frame, data) )
                {
                    VideoPipelineState.ResetDecodingState ();
                    continue;
                }

                cancellationToken.ThrowIfCancellationRequested ();
                // A frame the source no longer treats as current after decoding is dropped rather
                // than queued.
                if ( ! RawFrameSource.IsFrameActual (frame) )
                {
                    VideoPipelineState.ResetDecodingState ();
                    continue;
                }

                VideoPipelineState.FrameDecoded (decodingFrameStatistic);
                result = new StreamedDecodedFrameWrapper<TDec> (frame, data)
                         {
                             DecodingStatistic = decodingFrameStatistic,
                             FrameSourceStatistic = RawFrameSource.Statistic,
                         };
            }
            else
            {
                needKeyFrame = true;
            }
        }
        catch ( OperationCanceledException )
        {
            throw;
        }
        catch ( Exception )
        {
            // Just process next frame
        }
        finally
        {
            if ( result == null )
            {
                if ( data != null )
                {
                    AddFreeBlock (data);
                }
            }
            else
            {
                AddDecodedBlock (result);
            }
        }
    }
}

private async Task RenderProcessAsync ([NotNull] IRenderTarget<TImage> renderTarget, CancellationToken cancellationToken)
{
    if ( renderTarget == null )
    {
        throw new ArgumentNullException (nameof (renderTarget));
    }

    ChannelReader<StreamedDecodedFrameWrapper<TDec>> channel = _decodedFramesChannel.Reader;

    while ( true )
    {
        StreamedDecodedFrameWrapper<TDec> rawWrapper = null;

        try
        {
            RenderingStatistic renderingFrameStatistic = VideoPipelineState.GetEmptyRenderingStatistic ();
            rawWrapper = await channel.ReadAsync (cancellationToken).ConfigureAwait (false);
            IVideoMessage msg = rawWrapper.RawFrame;
            // The fresh statistic is attached to the wrapper and also exposed through
            // RenderingFrameStatistic for subclasses.
            RenderingFrameStatistic = rawWrapper.RenderingStatistic = renderingFrameStatistic;
            VideoPipelineState.DecodedFrameReceived (msg, RenderingFrameStatistic);
            if ( msg.MessageType == ChannelMessageType.OutdateStateChecking )
            {
                // Markers only ask the target to check currency against their timestamp; nothing
                // is drawn.
                renderTarget.CheckFrameIsActualFor (msg.Timestamp);
                VideoPipelineState.ResetRenderingState ();
                continue;
            }

            if ( ! RawFrameSource.IsFrameActual (msg) )
            {
                VideoPipelineState.ResetRenderingState ();
                continue;
            }

            // The source is asked again after each slow step, the before-render action and frame
            // preparation, so a frame that went stale meanwhile is not drawn.
            await BeforeRenderAsync (msg, cancellationToken).ConfigureAwait (false);
            VideoPipelineState.BeforeRenderActionsCompleted (RenderingFrameStatistic);
            if ( ! RawFrameSource.IsFrameActual (msg) )
            {
                VideoPipelineState.ResetRenderingState ();
                continue;
            }

            cancellationToken.ThrowIfCancellationRequested ();
            FrameRenderer.PrepareFrame (renderTarget, rawWrapper);
            VideoPipelineState.FrameResized (RenderingFrameStatistic);
            cancellationToken.ThrowIfCancellationRequested ();
            if ( ! RawFrameSource.IsFrameActual (msg) )
            {
                VideoPipelineState.ResetRenderingState ();
                continue;
            }

            await FrameRenderer.RenderOnTargetAsync (renderTarget, rawWrapper, cancellationToken).ConfigureAwait (false);
            VideoPipelineState.FrameRendered (RenderingFrameStatistic);
        }
        catch ( OperationCanceledException )
        {
            throw;
        }
        catch ( Exception )
        {
            // Just process next frame
        }
        finally
        {
            // Every dequeued wrapper, drawn or skipped, becomes the last-rendered frame, and the
            // previous one's block goes back to the free pool.
            if ( rawWrapper != null )
            {
                PushToAdditionalBlock (rawWrapper);
            }
        }
    }
}

private void PushToAdditionalBlock (StreamedDecodedFrameWrapper<TDec> data)
{
    ThreadSafeContainer<StreamedDecodedFrameWrapper<TDec>> lockedData = GetRenderedDecodedData ();
    using ( lockedData.Use () )
    {
        StreamedDecodedFrameWrapper<TDec> oldFrame = lockedData.GetData ();
        if ( oldFrame != null )
        {
            AddFreeBlock (oldFrame.DecodedFrame);
        }

        lockedData.SetData (data);
    }
}

private void AddFreeBlock (TDec data)
{
    _freeBlocksChannel.Writer.TryWrite (data);
}

private void AddDecodedBlock (StreamedDecodedFrameWrapper<TDec> frame)
{
    _decodedFramesChannel.Writer.TryWrite (frame);
}

private async Task CloseDecodeProcess ()
{
    await CloseTaskProcess (_decodeProcess).ConfigureAwait (false);
    DecoderService.Dispose ();
}

private async Task CloseRenderProcess ()
{
    await CloseTaskProcess (_renderProcess).ConfigureAwait (false);
    FrameRenderer.Dispose ();
}

private static IImageHolder<TImage> CreateImageFromDecodedFrame ([NotNull] DecodedFrameWrapper<TDec> src, IFrameRenderer<TImage> renderer, IRenderTarget<TImage> renderTarget)
{
    // A plain wrapper around the same message and block lets FillImage copy the picture with an
    // empty before-grab hook.
    DecodedFrameWrapper<TDec> wrapper = new (src.RawFrame, src.DecodedFrame);
    IImageHolder<TImage> holder = renderer.CreateHolder ();
    wrapper.FillImage (holder, () => { }, renderTarget.OptimizePerformance, renderTarget.IsUsingDeeperColor);

    return holder;
}

private static async Task CloseTaskProcess (Task process)
{
    // Waits for a loop to end: cancellation is expected and ignored, other errors are traced, and
    // the task is disposed either way; null means Start never ran.
    if ( process == null )
    {
        return;
    }

    try
    {
        await process.ConfigureAwait (false);
    }
    catch ( OperationCanceledException )
    {
    }
    catch ( Exception ex )
    {
        Trace.WriteLine (ex);
    }
    finally
    {
        process.Dispose ();
    }
}
}
