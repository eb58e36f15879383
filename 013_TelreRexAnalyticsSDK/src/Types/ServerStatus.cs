using System;

namespace TelreRex.Analytics.SDK.Types
{
    /// <summary>
    /// Server status snapshot: process load plus one entry per analytics channel.
    /// </summary>
    public sealed class ServerStatus
    {
        public ProcessStatus ProcessStatus { get; set; }

        public ChannelStatus[] Channels { get; set; }
    }

    public sealed class ProcessStatus
    {
        public Double ProcessorUsage { get; set; }

        /// <summary>
        /// Memory usage as an unsigned 64-bit count, so it can never be negative.
        /// </summary>
        public UInt64 MemoryUsage { get; set; }
    }

    public sealed class ChannelStatus
    {
        public Int32 AnaliticsChannelID { get; set; }

        public TelreRexSourceStatus Source { get; set; }

        public ProcessorStatus[] Processors { get; set; }
    }

    /// <summary>
    /// Statistics for one processor on a channel. FrameWidth and FrameHeight give the size of the
    /// processed frame.
    /// </summary>
    public sealed class ProcessorStatus
    {
        public TimeSpan AverageProcessingTime { get; set; }

        public Int32 ProcessedFrameCount { get; set; }

        public Int32 DroppedFrameCount { get; set; }

        public Int32 FrameWidth { get; set; }
        public Int32 FrameHeight { get; set; }

        public Int32 FPS { get; set; }
    }

    /// <summary>
    /// Wraps the statistics of a channel's video source.
    /// </summary>
    public sealed class TelreRexSourceStatus
    {
        public TelreRexSourceStatistics SourceStatistics { get; set; }
    }

    /// <summary>
    /// Video source counters. CountDisposedFrames counts dropped frames, and CountQueue counts
    /// frames still waiting for the detectors.
    /// </summary>
    public sealed class TelreRexSourceStatistics
    {
        /// <summary>Получено кадров, с момента старта сервиса</summary>
        public Int32 CountFrames { get; set; }

        /// <summary>Количество отброшенных кадров</summary>
        public Int32 CountDisposedFrames { get; set; }

        /// <summary>Кадры в секунду</summary>
        public Int32 FramesInSecond { get; set; }

        /// <summary>Среднее время на декодирование одного кадра</summary>
        public TimeSpan AverageTimeDecoding { get; set; }

        /// <summary>Количество переподключений к источнику</summary>
        public Int32 CountReconnect { get; set; }

        /// <summary>Задержка в секундах между текущем временем и временем получения
        /// последнего кадра от источника</summary>
        public TimeSpan RealTimeLag { get; set; }

        /// <summary>Количество кадров, которые находятся в очереди на обработку детекторами</summary>
        public Int32 CountQueue { get; set; }
    }
}
