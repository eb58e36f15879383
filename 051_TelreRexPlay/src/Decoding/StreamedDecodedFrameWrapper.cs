using System.Drawing;
using JetBrains.Annotations;
using TelreRex.Play.Video;

namespace TelreRex.Play.Decoding;

/// <summary>
/// A decoded frame on its way through the pipeline: it carries the statistics of each stage and
/// the size and rotation the render target asks for.
/// </summary>
public class StreamedDecodedFrameWrapper<TDec> : DecodedFrameWrapper<TDec>, IDecodedFrame where TDec : IFrameHandle
{
    public StreamedDecodedFrameWrapper([NotNull] IVideoMessage rawFrame, [NotNull] TDec decodedData)
        : base(rawFrame, decodedData)
    {
    }

    public RotationMode RotationMode { get; set; }

    public Size DesiredFrameSize { get; set; }

    public RenderingStatistic RenderingStatistic { get; set; }

    public DecodingStatistic DecodingStatistic { get; set; }

    public FrameSourceStatistic FrameSourceStatistic { get; set; }

    /// <summary>
    /// The desired size is the size after rotation, so a quarter turn grabs it with width and
    /// height swapped; an empty desired size grabs the original.
    /// </summary>
    protected override Size GetGrabSize(Size originalFrameSize)
    {
        if (DesiredFrameSize.IsEmpty)
        {
            return originalFrameSize;
        }

        return RotationMode is RotationMode.Rotate90 or RotationMode.Rotate270
            ? new Size(DesiredFrameSize.Height, DesiredFrameSize.Width)
            : DesiredFrameSize;
    }
}
