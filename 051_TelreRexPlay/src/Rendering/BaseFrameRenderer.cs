using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.Play.Decoding;
using TelreRex.Play.Video;

namespace TelreRex.Play.Rendering;

/// <summary>
/// Fills one image with each decoded frame, at the size and rotation the render target asks for,
/// counts the frame for the statistics, and leaves the hand-over to the target to the subclass.
/// </summary>
public abstract class BaseFrameRenderer<TImage> : IFrameRenderer<TImage>
{
    protected BaseFrameRenderer([NotNull] IVideoStatisticAccumulator videoStatisticAccumulator,
        [NotNull] IImageHolder<TImage> frameImage)
    {
        VideoStatisticAccumulator = videoStatisticAccumulator ?? throw new ArgumentNullException(nameof(videoStatisticAccumulator));
        FrameImage = frameImage ?? throw new ArgumentNullException(nameof(frameImage));
    }

    [NotNull]
    protected IVideoStatisticAccumulator VideoStatisticAccumulator { get; }

    [NotNull]
    private IImageHolder<TImage> FrameImage { get; }

    public void PrepareFrame(IRenderTarget<TImage> renderTarget, IDecodedFrame decodedFrame)
    {
        if (renderTarget == null)
        {
            return;
        }

        decodedFrame.DesiredFrameSize = renderTarget.DesiredFrameSize;
        decodedFrame.RotationMode = renderTarget.RotationMode;
        decodedFrame.FillImage(FrameImage, () => renderTarget.BeforeRender(decodedFrame.OriginalFrameSize),
            renderTarget.OptimizePerformance, renderTarget.IsUsingDeeperColor);
    }

    public Task RenderOnTargetAsync(IRenderTarget<TImage> renderTarget, IDecodedFrame decodedFrame,
        CancellationToken cancellationToken)
    {
        if (renderTarget == null || decodedFrame == null)
        {
            return Task.CompletedTask;
        }

        VideoStatisticAccumulator.Update(decodedFrame.RawFrame);
        return RenderFrameOnTargetAsync(FrameImage, renderTarget, decodedFrame, cancellationToken);
    }

    public abstract IImageHolder<TImage> CreateHolder();

    protected abstract Task RenderFrameOnTargetAsync(IImageHolder<TImage> frameImage, IRenderTarget<TImage> renderTarget,
        IDecodedFrame frameData, CancellationToken cancellationToken);

    public virtual void Dispose()
    {
        FrameImage.Dispose();
    }
}
