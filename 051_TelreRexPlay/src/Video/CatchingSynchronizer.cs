/*
 * Wraps a clock-based realtime synchronizer and nudges its clock by a fixed -5 ms whenever the
 * time corrector reports a positive delay, then asks it for the wait time. This lets playback
 * gradually catch up. Reset passes straight through to the wrapped synchronizer.
 */
using System;
using JetBrains.Annotations;
using TelreRex.Play.Rendering;

namespace TelreRex.Play.Video;

public class CatchingSynchronizer : ITimeSynchronizer<IVideoMessage>
{
    private static readonly TimeSpan Correction = TimeSpan.FromMilliseconds(-5);

    [NotNull]
    private ClockBasedRealtimeSynchronizer InternalSynchronizer { get; }

    [NotNull]
    private ITimeCorrector TimeCorrector { get; }


    public CatchingSynchronizer([NotNull] ClockBasedRealtimeSynchronizer internalSynchronizer, [NotNull] ITimeCorrector timeCorrector)
    {
        InternalSynchronizer = internalSynchronizer ?? throw new ArgumentNullException(nameof(internalSynchronizer));
        TimeCorrector = timeCorrector ?? throw new ArgumentNullException(nameof(timeCorrector));
    }


    public TimeSpan GetWaitTime(IVideoMessage element)
    {
        // The correction is applied on every call while the delay stays positive, so a lasting
        // delay corrects the clock once per frame. A zero or negative delay leaves the clock
        // untouched.
        if (TimeCorrector.GetCurrentDelay() > TimeSpan.Zero)
        {
            InternalSynchronizer.CorrectClock(Correction);
        }

        return InternalSynchronizer.GetWaitTime(element);
    }

    public void Reset()
    {
        InternalSynchronizer.Reset();
    }
}
