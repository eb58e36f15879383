/*
 * Paces a stream of timestamped elements against a wall clock, telling the caller how long to wait
 * before handling each element. The reference point is the previous element's timestamp and the
 * moment it was due. Each GetWaitTime call compares the timestamp gap, scaled by Speed, with the
 * real time elapsed since then. All state is guarded by one lock. Changing Speed or calling Reset
 * drops the reference, so the next element starts timing afresh.
 */
namespace TelreRex.Play.Video
{
    using System;

    using JetBrains.Annotations;

    public class MobileClockBasedArchiveSynchronizer<T> : IArchiveSynchronizer<T>, ITimeSynchronizer<T>
    {
        [NotNull] private readonly Func<T, DateTime> _timestampSelector;

        private readonly object _lock = new object();
        /// <summary>
        /// MaxValue marks "no reference yet" for both fields.
        /// </summary>
        private DateTime _clockTime = DateTime.MaxValue;
        private DateTime _lastTimeStamp = DateTime.MaxValue;
        private float _speed = 1f;


        public TimeSpan MaxWaitTime { get; set; } = TimeSpan.FromSeconds(3);

        public float Speed
        {
            get => _speed;
            set
            {
                lock (_lock)
                {
                    // Zero is rejected because GetWaitTime divides by Speed.
                    if (Math.Abs(value) < float.Epsilon)
                        throw new ArgumentOutOfRangeException("Speed value is zero", value, nameof(value));

                    _speed = value;

                    // Restarts timing from the next element so the old and new rates are not
                    // mixed.
                    Reset();
                }
            }
        }

        private ICurrentTimeProvider TimeProvider { get; }

        public MobileClockBasedArchiveSynchronizer([NotNull] ICurrentTimeProvider timeProvider,
                                                   [NotNull] Func<T, DateTime> timestampSelector)
        {
            _timestampSelector = timestampSelector ?? throw new ArgumentNullException(nameof(timestampSelector));
            TimeProvider = timeProvider ?? throw new ArgumentNullException(nameof(timeProvider));
        }


        public TimeSpan GetWaitTime(T element)
        {
            lock (_lock)
            {
                var timestamp = _timestampSelector(element);
                var now = TimeProvider.Now;

                // The first element after a reset only sets the reference and plays at once.
                if (_clockTime == DateTime.MaxValue)
                {
                    _lastTimeStamp = timestamp;
                    _clockTime = now;
                    return TimeSpan.Zero;
                }

                var clockTimeStampDifference = now - _clockTime;

                // The absolute gap is used, so timestamps that run backwards are paced by their
                // distance too.
                var timeDifferenceBetweenTimestamps = timestamp > _lastTimeStamp
                                                        ? timestamp - _lastTimeStamp
                                                        : _lastTimeStamp - timestamp;

                // Example: timestamps 1 s apart at Speed 2 give 0.5 s, and with 0.2 s already
                // elapsed the wait is 0.3 s.
                var wait =
                    TimeSpanEx.Scale(timeDifferenceBetweenTimestamps, 1 / Speed)
                  - clockTimeStampDifference;

                // The clamp keeps large timestamp jumps from stalling or racing playback by more
                // than MaxWaitTime.
                if (wait > MaxWaitTime)
                    wait = MaxWaitTime;
                else if (wait < -MaxWaitTime)
                    wait = -MaxWaitTime;

                _lastTimeStamp = timestamp;
                // The clock moves to the element's due time rather than to now. A late element
                // leaves a negative wait here, so later elements become due sooner and the lag is
                // made up.
                _clockTime = now + wait;

                // A negative wait means the element is overdue, so the caller gets zero.
                return wait <= TimeSpan.Zero ? TimeSpan.Zero : wait;
            }
        }


        public void Reset()
        {
            lock (_lock)
            {
                _lastTimeStamp = DateTime.MaxValue;
                _clockTime = DateTime.MaxValue;
            }
        }
    }
}
