/*
 * Reports queue delay only while more than one frame waits.
 */
using TelreRex.Client.SDK;

namespace TelreRex.UnifiedVideoServer.Rtsp;

class NoDelayTimeCorrector(ImageQueue<VideoMessage> imageQueue) : TimeCorrectorBase(imageQueue)
{
	protected override bool HasDelay() => Queue.Count > 1;
}
