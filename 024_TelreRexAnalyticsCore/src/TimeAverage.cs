/*
 * Times repeated operations with one Stopwatch and keeps an exponentially weighted average of
 * their durations. StartMeasure restarts the watch, EndMeasure folds the elapsed time into the
 * average, and Measure wraps both as a disposable scope. Measurements must not overlap, since they
 * all share the single watch.
 */
using System;
using System.Diagnostics;

namespace TelreRex.Analytics.Core
{
    public class TimeAverage
    {
        private readonly Stopwatch _stopwatch = new Stopwatch();

        public int Count { get; private set; }

        public TimeSpan AverageTime { get; private set; }

        public TimeSpan Elapsed => _stopwatch.Elapsed;

        public void StartMeasure() => _stopwatch.Restart();

        public void EndMeasure()
        {
            // The first sample seeds the average directly, and later ones blend in at weight 0.05:
            // an average of 100 ms plus a 200 ms sample gives 105 ms.
            AverageTime = Count == 0 ? _stopwatch.Elapsed : AverageTime.Update(_stopwatch.Elapsed);
            Count++;
        }

        public void Reset()
        {
            _stopwatch.Reset();
            AverageTime = TimeSpan.Zero;
            Count = 0;
        }

        public IDisposable Measure()
        {
            StartMeasure();
            return new TimeMeasurement(EndMeasure);
        }

        private class TimeMeasurement : IDisposable
        {
            private readonly Action _onDispose;

            public TimeMeasurement(Action onDispose) => _onDispose = onDispose;

            public void Dispose() => _onDispose?.Invoke();
        }
    }

    public static class MovingAverage
    {
        public static TimeSpan Update(this TimeSpan average, TimeSpan additive, double alpha = 0.05)
        {
            return TimeSpan.FromMilliseconds(Update(average.TotalMilliseconds, additive.TotalMilliseconds, alpha));
        }

        public static double Update(this double average, double additive, double alpha = 0.05)
        {
            return average * (1 - alpha) + additive * alpha;
        }
    }
}
