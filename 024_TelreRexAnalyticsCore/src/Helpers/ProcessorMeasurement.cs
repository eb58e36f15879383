/*
 * Tracks per-frame processing time. Wrap each frame's work in using (Measure()), and the object
 * updates a frame count, a frame rate over 20 seconds and an average duration in milliseconds over
 * 20 seconds.
 */
using System;

namespace TelreRex.Analytics.Core.Helpers
{
    public class ProcessorMeasurement
    {
        private const int PeriodSeconds = 20;

        private readonly TimeAverage _processingTime = new();
        private readonly TimeMovingAverage _fpsProcessingAverage = new(TimeSpan.FromSeconds(PeriodSeconds));
        private readonly DoubleMovingAverage _timeProcessingAverage = new(TimeSpan.FromSeconds(PeriodSeconds));


        public TimeSpan AverageProcessingTime => TimeSpan.FromMilliseconds(_timeProcessingAverage.GetValue(DateTime.Now));

        public int ProcessedFrameCount => _processingTime.Count;

        public double ProcessedFrameRate => _fpsProcessingAverage.GetRateValue();

        /// <summary>
        /// Starts timing at once. Disposing the returned object ends the measurement and records
        /// it.
        /// </summary>
        public IDisposable Measure()
        {
            Start();
            return new Disposable(Stop);
        }

        private void Start()
        {
            _processingTime.StartMeasure();
        }

        /// <summary>
        /// Both moving averages are stamped with DateTime.Now at stop time.
        /// </summary>
        private void Stop()
        {
            _processingTime.EndMeasure();

            //FPS
            _fpsProcessingAverage.Update(DateTime.Now);

            //Средняя задержка
            _timeProcessingAverage.Update(_processingTime.Elapsed.TotalMilliseconds, DateTime.Now);
        }

        private class Disposable(Action onDispose) : IDisposable
        {
            public void Dispose() => onDispose();
        }
    }
}
