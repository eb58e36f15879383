/*
 * Same delay rule, but it counts queued items rather than packets.
 */
using TelreRex.Client.SDK;

namespace TelreRex.IntegrationV1;

internal class NoDelayTimeCorrector(ImageQueue<VideoMessage> imageQueue) : TimeCorrectorBase(imageQueue)
{
	protected override bool HasDelay() =>
		Queue.Count > 1;
}
