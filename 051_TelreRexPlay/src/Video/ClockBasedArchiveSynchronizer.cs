/*
 * Computes how long to wait before showing each element, so that the timestamp gaps between
 * elements, divided by the playback speed, are reproduced on the provided clock. The first element
 * after construction or Reset places the clock and gets zero. Each later call compares the real
 * time elapsed since the expected show time with the scaled timestamp gap since the previous
 * element. One lock guards all state, and setting Speed resets the clock.
 */
using System;
using JetBrains.Annotations;

namespace TelreRex.Play.Video;

/// <summary>
/// Pure timing tool - only knows clock speed, clock start time, stream timestamps and speed. No other external information.
/// Clock placed at special point in time ("star frame")
/// </summary>
public class ClockBasedArchiveSynchronizer<T> : IArchiveSynchronizer<T>
{
    private readonly object _lock = new();

    [NotNull]
    private readonly Func<T, DateTime> _timestampSelector;

    /// <summary>
    /// DateTime.MaxValue marks a clock that has not been placed yet; both fields are set and
    /// cleared together.
    /// </summary>
    private DateTime _clockTime = DateTime.MaxValue;
    private DateTime _lastFrameTime = DateTime.MaxValue;

    private float _speed = 1;

    public float Speed
    {
        get => _speed;
        set
        {
            lock (_lock)
            {
                // Zero is rejected because GetWaitTime divides by Speed; any nonzero value,
                // including a negative one, is accepted.
                if (Math.Abs(value) < float.Epsilon)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), value, "Speed value is zero");
                }
                _speed = value;
                Reset();
            }
            
        }
    }

    public TimeSpan MaxWaitTime { get; set; } = TimeSpan.FromSeconds(3);

    private ICurrentTimeProvider TimeProvider { get; }


    public ClockBasedArchiveSynchronizer([NotNull] ICurrentTimeProvider timeProvider, [NotNull] Func<T, DateTime> timestampSelector)
    {
        _timestampSelector = timestampSelector ?? throw new ArgumentNullException(nameof(timestampSelector));
        TimeProvider = timeProvider ?? throw new ArgumentNullException(nameof(timeProvider));
    }


    public TimeSpan GetWaitTime(T element)
    {
        lock (_lock)
        {
            var frameTimestamp = _timestampSelector(element);
            var now = TimeProvider.Now;

            if (_clockTime == DateTime.MaxValue) // Clock not placed yet
            {
                _lastFrameTime = frameTimestamp;
                _clockTime = now;
                return TimeSpan.Zero;
            }

            var clockTimeDelta = now - _clockTime;
            var frameTimeDelta = frameTimestamp - _lastFrameTime;
            // Example: at speed 2, a 40 ms timestamp gap scales to 20 ms; if 5 ms of real time
            // passed since the expected show time, the wait is 15 ms.
            var waitTime = frameTimeDelta.Scale(1.0f / Speed) - clockTimeDelta;

            // Clamping to plus or minus MaxWaitTime bounds both the wait and how far the clock can
            // fall behind, for example after a timestamp jump.
            if (waitTime > MaxWaitTime)
            {
                waitTime = MaxWaitTime;
            }
            else if (waitTime < -MaxWaitTime)
            {
                waitTime = -MaxWaitTime;
            }

            _lastFrameTime = frameTimestamp;
            // The clock moves to the expected show time, not to now, so lateness carries into the
            // next call. A late frame (negative wait) makes the next clockTimeDelta larger and
            // that wait shorter.
            _clockTime = now + waitTime;

            // Negative waits are reported as zero, but their clamped value has already shifted the
            // clock.
            return waitTime <= TimeSpan.Zero ? TimeSpan.Zero : waitTime;
        }
    }

    public void Reset()
    {
        lock (_lock)
        {
            _lastFrameTime = DateTime.MaxValue;
            _clockTime = DateTime.MaxValue;
        }
    }
}
