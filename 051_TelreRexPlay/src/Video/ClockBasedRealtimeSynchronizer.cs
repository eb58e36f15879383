using System;
using JetBrains.Annotations;

namespace TelreRex.Play.Video;

/// <summary>
/// Paces a live stream by its frame timestamps at speed 1, as the archive synchronizer does, and
/// lets a catching wrapper move its clock so that a backlog is worked off.
/// </summary>
public class ClockBasedRealtimeSynchronizer : ClockBasedArchiveSynchronizer<IVideoMessage>
{
    private readonly ShiftedClock _clock;

    public ClockBasedRealtimeSynchronizer([NotNull] ICurrentTimeProvider timeProvider)
        : this(new ShiftedClock(timeProvider ?? throw new ArgumentNullException(nameof(timeProvider))))
    {
    }

    private ClockBasedRealtimeSynchronizer(ShiftedClock clock) : base(clock, message => message.Timestamp)
    {
        _clock = clock;
    }

    /// <summary>
    /// Moves the clock point by the correction, so a correction of -5 ms shortens every later wait
    /// by 5 ms.
    /// </summary>
    public void CorrectClock(TimeSpan correction)
    {
        _clock.Shift -= correction;
    }

    private sealed class ShiftedClock(ICurrentTimeProvider timeProvider) : ICurrentTimeProvider
    {
        public TimeSpan Shift { get; set; }

        public DateTime Now => timeProvider.Now + Shift;
    }
}
