/*
 * Live-playback pipeline that holds each decoded frame before rendering for the wait time its
 * synchronizer computes, with a decoded-frame buffer of four. When the pipeline resumes from
 * suspension, the synchronizer is reset, so timing state from before the pause does not carry
 * over.
 */
using JetBrains.Annotations;
using TelreRex.Play.Decoding;
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Play.Rendering;

namespace TelreRex.Play.Video;

public class RealtimeVideoPipeline<TImage, TDec> : VideoPipeline<TImage, TDec>
    where TDec : class, IFrameHandle, new()
{
    public IVideoMessage LastRenderedFrame => VideoPipelineState.LastRenderedFrame;

    private ITimeSynchronizer<IVideoMessage> TimeSynchronizer { get; }

    protected override int DecodedBufferCapacity { get; } = 4;

    public RealtimeVideoPipeline([NotNull] IRawFrameSource frameSource, [NotNull] ITimeSynchronizer<IVideoMessage> timeSynchronizer, [NotNull] IFrameRenderer<TImage> frameRenderer, [NotNull] IDecoderService<TDec> decoderService) : base(frameRenderer, decoderService, frameSource)
    {
        TimeSynchronizer = timeSynchronizer ?? throw new ArgumentNullException(nameof(timeSynchronizer));

    }

    protected override Task BeforeRenderAsync(IVideoMessage frame, CancellationToken cancellationToken)
    {
        // The returned task completes after the synchronizer's wait time for this frame; the
        // cancellation token is passed to the delay.
        return TimeSynchronizer.WaitForAsync(frame, cancellationToken);
    }


    protected override void OnUnsuspend()
    {
        base.OnUnsuspend();
        // Reset runs after the base resume logic, so the next synchronized frame starts timing
        // afresh.
        TimeSynchronizer.Reset();
    }
}
