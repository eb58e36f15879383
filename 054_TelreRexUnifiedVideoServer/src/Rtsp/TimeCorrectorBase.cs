/*
 * Base time corrector over the shared video frame queue. It returns the queue's time difference as
 * delay when the subclass's HasDelay says so, and zero otherwise.
 */
using System;

using TelreRex.Client.SDK;
using TelreRex.Play.Video;

namespace TelreRex.UnifiedVideoServer.Rtsp;

abstract class TimeCorrectorBase : ITimeCorrector
{
	protected readonly ImageQueue<VideoMessage> Queue;

	protected TimeCorrectorBase(ImageQueue<VideoMessage> imageQueue)
	{
		ArgumentNullException.ThrowIfNull(imageQueue);
		Queue = imageQueue;
	}

	public virtual TimeSpan GetCurrentDelay()
	{
		return HasDelay() ? Queue.TimeDifference : TimeSpan.Zero;
	}

	protected abstract bool HasDelay();
}
