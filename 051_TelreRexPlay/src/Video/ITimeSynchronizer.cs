/*
 * Computes the wait before an element; Reset restarts its state.
 */
using System;

namespace TelreRex.Play.Video;

public interface ITimeSynchronizer<in T>
{
    TimeSpan GetWaitTime(T element);
    void Reset();
}
