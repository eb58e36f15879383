/*
 * Groups three integer moving averages, for reconnects, dropped frames and disposed frames, each
 * built with the same five-second span.
 */
using System;

namespace TelreRex.Analytics.Core.MetricsExporting
{
    internal class AveragePropertiesBag
    {
        public IntMovingAverage ReconnectCount { get; } = new(TimeSpan.FromSeconds(5));
        public IntMovingAverage DroppedFrameCount { get; } = new(TimeSpan.FromSeconds(5));
        public IntMovingAverage DisposedFramesCount { get; } = new(TimeSpan.FromSeconds(5));
    }
}
