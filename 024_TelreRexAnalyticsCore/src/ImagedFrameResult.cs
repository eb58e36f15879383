/*
 * Frame result that also keeps its video frame, so Dispose can free both the frame and the image
 * collection. In ImagedBusMessage this runs once the last reference is released.
 */
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core;

public class ImagedFrameResult : FrameResult
{
    [NotNull]
    private VideoFrame VideoFrame { get; }

    /// <summary>
    /// The pictures that the pipes fill in, those of the frame result.
    /// </summary>
    public new FrameImageCollection Images => base.Images;

    public ImagedFrameResult(VideoFrame frame,
        bool wasProcessed,
        [NotNull] [ItemNotNull] IReadOnlyList<AnalyticsObject> objects,
        [NotNull] [ItemNotNull] IReadOnlyList<AnalyticsEvent> events) : base(frame, wasProcessed, objects, events)
    {
        VideoFrame = frame ?? throw new ArgumentNullException(nameof(frame));
    }

    public override void Dispose()
    {
        VideoFrame.Dispose();
        Images.Dispose();
    }
}
