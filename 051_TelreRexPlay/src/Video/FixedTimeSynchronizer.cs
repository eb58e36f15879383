/*
 * Gives every element the same delay and keeps no state, so Reset has nothing to clear.
 */
using System;

namespace TelreRex.Play.Video;

public class FixedTimeSynchronizer<T> : ITimeSynchronizer<T>
{
    public TimeSpan Delay { get; }


    public FixedTimeSynchronizer(TimeSpan delay)
    {
        // Rejecting negative delays here means GetWaitTime never returns a negative span.
        if (delay < TimeSpan.Zero)
        {
            throw new ArgumentOutOfRangeException(nameof(delay));
        }

        Delay = delay;
    }


    public TimeSpan GetWaitTime(T element)
    {
        return Delay;
    }

    public void Reset()
    {
        // Do nothing
    }
}
