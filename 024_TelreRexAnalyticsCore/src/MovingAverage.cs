/*
 * Averages values that arrived within a sliding time window. MovingAverageBase keeps timestamped
 * samples in a queue guarded by a lock. On each Update or GetValue it drops samples older than now
 * minus the interval, and it caches the subclass's CalcAverage result until the sample set
 * changes. Subclasses supply only the averaging, either from caller-given add and divide delegates
 * or over plain ints.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Analytics.Core
{
    public abstract class MovingAverageBase<T>
    {
        private readonly TimeSpan _interval;

        /// <summary>
        /// Trimming checks only the head, so samples must arrive in non-decreasing time; an older
        /// sample queued behind a newer one stays until everything ahead of it expires.
        /// </summary>
        private readonly Queue<(DateTime Time, T Value)> _values = new Queue<(DateTime Time, T Value)>();
        private readonly object _syncRoot = new object();

        /// <summary>
        /// Cleared whenever a sample is added or removed, so CalcAverage runs at most once per
        /// change.
        /// </summary>
        private bool _isCachedValid;
        private T _cachedValue;

        protected MovingAverageBase(TimeSpan interval)
        {
            _interval = interval;
        }

        public T Update(T value, DateTime now)
        {
            lock (_syncRoot)
            {
                _values.Enqueue((now, value));
                _isCachedValid = false;

                TrimExpiredValues(now);

                return GetValueInternal();
            }
        }

        public T GetValue(DateTime now)
        {
            lock (_syncRoot)
            {
                TrimExpiredValues(now);
                return GetValueInternal();
            }
        }

        protected abstract T CalcAverage(IReadOnlyCollection<(DateTime Time, T Value)> valueTuples);

        private T GetValueInternal()
        {
            if (!_isCachedValid)
            {
                _cachedValue = CalcAverage(_values);
                _isCachedValid = true;
            }

            return _cachedValue;
        }

        private void TrimExpiredValues(DateTime now)
        {
            if (_values.Count == 0)
            {
                return;
            }

            // A sample exactly at the limit is kept: with a 10 s interval and now at 12:00:10, a
            // sample at 12:00:00 survives and one at 11:59:59 is removed.
            DateTime limit = now - _interval;
            var (time, _) = _values.Peek();
            while (time < limit)
            {
                // Trim original data
                _values.Dequeue();

                // Re-calc value
                _isCachedValid = false;

                if (_values.Count == 0)
                {
                    break;
                }

                (time, _) = _values.Peek();
            }
        }
    }

    public class MovingAverage<T> : MovingAverageBase<T>
    {
        private readonly Func<T, T, T> _add;
        private readonly Func<T, int, T> _division;

        public MovingAverage(TimeSpan interval, Func<T, T, T> add, Func<T, int, T> division) : base(interval)
        {
            _add = add;
            _division = division;
        }

        protected override T CalcAverage(IReadOnlyCollection<(DateTime Time, T Value)> values)
        {
            if (values.Count == 0)
            {
                // An empty window yields default(T), for example 0 for numeric types.
                return default;
            }

            // Summing starts from default(T), so add must treat it as zero; with doubles 1, 2 and
            // 4 the total is 7 and division receives (7, 3).
            T total = values.Aggregate(default(T), (acc, item) => _add(acc, item.Value));
            return _division(total, values.Count);
        }
    }

    public class IntMovingAverage : MovingAverageBase<int>
    {
        public IntMovingAverage(TimeSpan interval) : base(interval)
        {
        }

        protected override int CalcAverage(IReadOnlyCollection<(DateTime Time, int Value)> values)
        {
            if (values.Count == 0)
            {
                return 0;
            }

            int total = values.Sum(item => item.Value);

            // Integer division truncates, so 5 and 6 average to 5; LINQ Sum throws
            // OverflowException if the total leaves int range.
            return total / values.Count;
        }
    }
}
