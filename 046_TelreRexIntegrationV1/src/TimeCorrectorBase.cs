using System.Diagnostics;
using TelreRex.Client.SDK;
using TelreRex.Play.Video;

namespace TelreRex.IntegrationV1;

/// <summary>
/// Shared delay logic; subclasses only decide whether the queue counts as delayed.
/// </summary>
internal abstract class TimeCorrectorBase : ITimeCorrector
{
	protected readonly ImageQueue<VideoMessage> Queue;

	protected TimeCorrectorBase(ImageQueue<VideoMessage> imageQueue)
	{
		Queue = imageQueue ?? throw new ArgumentNullException(nameof(imageQueue));
	}

	/// <summary>
	/// Getting the time delay between the last queue image time and next presentation image time.
	/// </summary>
	public virtual TimeSpan GetCurrentDelay()
	{
		// With too few queued items the time difference is not used, so the delay reported is
		// zero.
		if (HasDelay())
		{
			return Queue.TimeDifference;
		}

		return TimeSpan.Zero;
	}

	protected abstract bool HasDelay();

	[Conditional("LOG_TIME_CORRECTOR")]
	private void LogDelay()
	{
	}
}
