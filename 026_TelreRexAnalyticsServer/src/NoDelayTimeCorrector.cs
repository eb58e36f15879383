/*
 * Counts the queue as delayed only when more than one frame waits; a single buffered frame is on
 * time.
 */
using TelreRex.Client.SDK;
using TelreRex.Play.Video;

namespace TelreRex.AnalyticsServer;

internal class NoDelayTimeCorrector : TimeCorrectorBase
{
    public NoDelayTimeCorrector(ImageQueue<VideoMessage> imageQueue) : base(imageQueue)
    {
    }

    protected override bool HasDelay()
    {
        return Queue.Count > 1;
    }
}
