using Microsoft.Extensions.Logging;
using TelreRex.Exporter.Codec.Models;
using TelreRex.Exporter.Core;

namespace TelreRex.Exporter.Codec.MediaMuxer;

public static class Fmp4MuxerEngineFactory
{
    /// <param name="video">The encoded video stream; null copies the source's video as it is.</param>
    /// <param name="fragmentDurationMs">The longest fragment, in milliseconds.</param>
    /// <param name="duration">The archive range exported, against which progress is measured.</param>
    public static Fmp4MuxerEngine Create(ILoggerFactory loggerFactory, VideoStreamParameters? video, int fragmentDurationMs,
        IUploadSessionProvider sessionProvider, SourceParameter source, TimeSpan duration, Guid jobId,
        Fmp4AudioTrackParameters? audio)
        => new(loggerFactory.CreateLogger<Fmp4MuxerEngine>(), video, fragmentDurationMs, sessionProvider, source, duration,
            jobId, audio);
}
