/*
 * Reports the queue's time difference as delay only when more than one packet is queued.
 */
using TelreRex.Client.SDK;

namespace TelreRex.IntegrationV1;

internal class ImageBlockTimeCorrector(ImageQueue<VideoMessage> imageQueue) : TimeCorrectorBase(imageQueue)
{
	protected override bool HasDelay () =>
		Queue.PacketsCount > 1;
}
