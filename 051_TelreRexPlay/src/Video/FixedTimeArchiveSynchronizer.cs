/*
 * Returns the fixed delay from its base for every element; MaxWaitTime and Speed are stored but
 * not read here.
 */
using System;

namespace TelreRex.Play.Video;

public class FixedTimeArchiveSynchronizer<T> : FixedTimeSynchronizer<T>, IArchiveSynchronizer<T>
{
    public TimeSpan MaxWaitTime { get; set; }
    public float Speed { get; set; }


    public FixedTimeArchiveSynchronizer(TimeSpan delay) : base(delay)
    {
    }
}
