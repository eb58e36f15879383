/*
 * GetCurrentDelay returns the queue's TimeDifference when the subclass's HasDelay reports a
 * backlog, otherwise TimeSpan.Zero.
 */
using System;
using System.Diagnostics;
using TelreRex.Client.SDK;
using TelreRex.Play.Video;

namespace TelreRex.AnalyticsServer;

internal abstract class TimeCorrectorBase : ITimeCorrector
{
    protected readonly ImageQueue<VideoMessage> Queue;
    protected abstract bool HasDelay();
    protected TimeCorrectorBase(ImageQueue<VideoMessage> imageQueue)
    {
        Queue = imageQueue ?? throw new ArgumentNullException(nameof(imageQueue));
    }

    public virtual TimeSpan GetCurrentDelay()
    {
        if (HasDelay())
        {
            LogDelay();
            return Queue.TimeDifference;
        }

        return TimeSpan.Zero;
    }

    /// <summary>
    /// Calls to LogDelay are removed at compile time unless the LOG_TIME_CORRECTOR symbol is
    /// defined.
    /// </summary>
    [Conditional("LOG_TIME_CORRECTOR")]
    private void LogDelay()
    {
    }
}
