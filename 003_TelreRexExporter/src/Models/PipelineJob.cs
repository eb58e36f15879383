/*
 * Turns a job request into a media pipeline that reads an archive channel and writes an MP4
 * through an upload session. ExecuteAsync calls CreatePipeline, which opens the archive
 * connection, opens the first upload session and names the output file. It picks a transcoding
 * pipeline when a watermark is requested and a copy pipeline otherwise. While the pipeline runs, a
 * timer feeds its progress to BaseJob. On cancellation or failure the current upload session is
 * aborted, and errors reach BaseJob as PipelineException or cancellation.
 */
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using TelreRex.Exporter.ArchiveSource;
using TelreRex.Exporter.Api.Requests;
using TelreRex.Exporter.Codec.Common;
using TelreRex.Exporter.Codec.MediaMuxer;
using TelreRex.Exporter.Codec.MediaTranscoder;
using TelreRex.Exporter.Codec.Models;
using TelreRex.Exporter.Core;
using TelreRex.Exporter.Services;
using Pipeline = TelreRex.Exporter.Core.Pipeline;

namespace TelreRex.Exporter.Models;

internal class PipelineJob : BaseJob
{
    private readonly CreateJobRequest _request;
    private readonly ILoggerFactory _loggerFactory;
    private readonly ILogger _logger;
    private readonly ArchiveConnectionFactory _connectionFactory;
    private readonly IUploadService _uploadService;
    private readonly IReadOnlyList<string> _requestedOutput;
    /// <summary>
    /// Assigned only after the first session opened successfully, so AbortSessionAsync and
    /// OutputFiles see null until then.
    /// </summary>
    private IUploadSessionProvider _sessionProvider;

    public override IUploadSessionResult SessionResult { get; protected set; }

    /// <summary>
    /// Before a session exists, this reports the requested URL as a one-item list, or an empty list
    /// when that URL is null or empty.
    /// </summary>
    public override IReadOnlyList<string> OutputFiles => _sessionProvider?.Locations ?? _requestedOutput;

    public PipelineJob(ArchiveConnectionFactory connectionFactory, CreateJobRequest request, IUploadService uploadService,
        ILoggerFactory loggerFactory
    ) {
        _connectionFactory = connectionFactory;
        _request = request;
        _loggerFactory = loggerFactory;
        _logger = _loggerFactory.CreateLogger<IJobExporter>();
        _uploadService = uploadService;
        var output = request.Output?.Url;
        _requestedOutput = output is { Length: > 0 } ? [output] : [];
    }

    private async Task<Pipeline> CreatePipeline(CreateJobRequest request, ILoggerFactory loggerFactory,
        CancellationToken cancellationToken
    ) {
        var (demuxer, sourceConfig) = await CreateArchiveConnectionParameters(request, cancellationToken)
            .ConfigureAwait(false);

        // Only RunJobRequest carries metadata; other request types upload with null meta.
        JsonElement? meta = null;
        if (request is RunJobRequest job)
            meta = job.Meta;

        var uploadSessionParameters = new UploadSessionParameters(
            request.Source.Host,
            request.Source.Port,
            demuxer.Inn,
            request.Source.Channel,
            request.Source.StartPosition,
            request.Source.EndPosition,
            meta
        );

        var fileName = GetChannelExportFileName(
                           sourceConfig.ChannelName,
                           request.Source.Channel,
                           request.Source.StartPosition,
                           request.Source.EndPosition
                       ) + ".mp4";

        // Until a pipeline exists, this method owns the connection, so any failure below disposes
        // it before rethrowing.
        try
        {
            var sessionProvider =
                new ExportSessionProvider(_uploadService, new UploadRequest(request.Output?.Url, fileName, uploadSessionParameters));
            await sessionProvider.OpenNextAsync(cancellationToken);
            _sessionProvider = sessionProvider;

            // End minus start position; the muxer receives it as the expected export length.
            var duration = request.Source.EndPosition - request.Source.StartPosition;

            return request.Watermark is not null
                ? BuildTranscodingPipeline(demuxer, sourceConfig, duration, request, loggerFactory)
                : BuildCopyPipeline(demuxer, sourceConfig, duration, loggerFactory);
        }
        catch
        {
            demuxer.Dispose();
            throw;
        }
    }

    private Pipeline BuildTranscodingPipeline(
        ArchiveConnection demuxer, SourceParameter sourceConfig, TimeSpan duration,
        CreateJobRequest request, ILoggerFactory loggerFactory
    ) {
        // Enforces call order: CreatePipeline must have opened a session before either builder
        // runs.
        ArgumentNullException.ThrowIfNull(_sessionProvider);

        VideoTranscode? videoTranscoder = null;
        AudioTranscode? audioTranscoder = null;
        try
        {
            var watermark = request.Watermark ?? new WatermarkConfig();

            // Video is re-encoded with the watermark. A missing text falls back to a fixed
            // default. Opacity is raised to at least 0.2, so 0 or a negative value becomes 0.2.
            videoTranscoder = new VideoTranscode(
                loggerFactory,
                sourceConfig,
                Convert(request.Output?.Codec ?? default),
                watermark.Text ?? "Я ВОДЯНОЙ ЗНАК", Math.Max(0.2f, watermark.Opacity)
            );

            audioTranscoder = CreateAudioTranscoder(sourceConfig, loggerFactory);

            var muxer = Fmp4MuxerEngineFactory.Create(
                loggerFactory,
                videoTranscoder.OutputParameters,
                1000,
                _sessionProvider,
                sourceConfig,
                duration,
                Id,
                GetAudioTrackParameters(audioTranscoder)
            );

            // Video goes demuxer to video transcoder to muxer, while subtitle packets skip
            // transcoding and go straight to the muxer.
            var pipeline = new Pipeline()
                .Connect(demuxer, videoTranscoder, PipelineFilters.Video)
                .Connect(demuxer, muxer, PipelineFilters.Subtitle)
                .Connect(videoTranscoder, muxer);

            // Audio gets a branch only when the source has usable audio; otherwise the muxer was
            // also built with no audio track.
            if (audioTranscoder is not null)
            {
                pipeline.Connect(demuxer, audioTranscoder, PipelineFilters.Audio);
                pipeline.Connect(audioTranscoder, muxer);
            }

            return pipeline;
        }
        catch
        {
            // Disposes only the transcoders created so far; the demuxer is disposed by
            // CreatePipeline's catch.
            videoTranscoder?.Dispose();
            audioTranscoder?.Dispose();
            throw;
        }
    }

    private Pipeline BuildCopyPipeline(
        ArchiveConnection demuxer, SourceParameter sourceConfig, TimeSpan duration, ILoggerFactory loggerFactory
    ) {
        ArgumentNullException.ThrowIfNull(_sessionProvider);

        AudioTranscode? audioTranscoder = null;
        try
        {
            audioTranscoder = CreateAudioTranscoder(sourceConfig, loggerFactory);

            // Null video output parameters match video packets going from the demuxer to the muxer
            // without re-encoding.
            var muxer = Fmp4MuxerEngineFactory.Create(
                loggerFactory,
                null,
                1000,
                _sessionProvider,
                sourceConfig,
                duration,
                Id,
                GetAudioTrackParameters(audioTranscoder)
            );

            var pipeline = new Pipeline()
                .Connect(demuxer, muxer, PipelineFilters.Video)
                .Connect(demuxer, muxer, PipelineFilters.Subtitle);

            if (audioTranscoder is not null)
            {
                pipeline.Connect(demuxer, audioTranscoder, PipelineFilters.Audio);
                pipeline.Connect(audioTranscoder, muxer);
            }

            return pipeline;
        }
        catch
        {
            audioTranscoder?.Dispose();
            throw;
        }
    }

    private static AudioTranscode? CreateAudioTranscoder(
        SourceParameter sourceConfig, ILoggerFactory loggerFactory
    ) {
        // A missing audio description or a sample rate of zero or less yields no audio branch. A
        // channel count of 0 is raised to 1.
        if (sourceConfig.Audio == null || sourceConfig.Audio.SampleRate <= 0)
            return null;

        return new AudioTranscode(
            loggerFactory.CreateLogger<AudioTranscode>(),
            sourceConfig.Audio.SampleRate,
            Math.Max(1, sourceConfig.Audio.Channels)
        );
    }

    private static Fmp4AudioTrackParameters? GetAudioTrackParameters(AudioTranscode? transcoder)
        => transcoder is not null
            ? new Fmp4AudioTrackParameters(transcoder.SampleRate, transcoder.Channels)
            : null;

    private Task<(ArchiveConnection demuxer, SourceParameter sourceConfig)>
        CreateArchiveConnectionParameters(CreateJobRequest request,
            CancellationToken cancellationToken
        ) {
        // Chooses the connection kind from the source's runtime type, and unset WithAudio and
        // ForceFlush become false. Any other source type throws ArgumentException, which
        // ExecuteAsync reports as a setup error.
        return request.Source switch
        {
            DirectSourceConfig direct => _connectionFactory.CreateDirectConnection(
                new ArchiveDirectConnectionParameters(
                    request.Source.Host,
                    request.Source.Port,
                    request.Source.Channel,
                    direct.Username,
                    direct.Password,
                    request.Source.StartPosition,
                    request.Source.EndPosition,
                    request.Source.WithAudio ?? false,
                    request.Source.ForceFlush ?? false
                ),
                cancellationToken
            ),
            PlatformSourceConfig platform => _connectionFactory.CreatePlatformConnection(
                new ArchivePlatformConnectionParameters(
                    request.Source.Host,
                    request.Source.Port,
                    request.Source.Channel,
                    platform.Inn,
                    platform.PlatformUrl,
                    platform.PlatformJwt,
                    request.Source.StartPosition,
                    request.Source.EndPosition,
                    request.Source.WithAudio ?? false,
                    request.Source.ForceFlush ?? false
                ),
                cancellationToken
            ),
            _ => throw new ArgumentException("Unknow type of request")
        };
    }

    protected override async Task ExecuteAsync(IProgress<double> progress, CancellationToken ct)
    {
        Pipeline pipeline = null;
        try
        {
            var watch = Stopwatch.StartNew();

            try
            {
                pipeline = await CreatePipeline(_request, _loggerFactory, ct)
                    .ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                _logger.LogError(ex, "[{id}] Failed to create pipeline", ToShortGuid(Id));
                var blockEx = ex as PipelineBlockException;
                throw new PipelineException([
                    blockEx != null
                        ? PipelineError.FromException(blockEx.BlockName, blockEx.InnerException ?? blockEx, true)
                        : PipelineError.FromException("PipelineSetup", ex, true)
                ]);
            }

            // Waits 500 ms, then reads pipeline progress every 250 ms and passes it to BaseJob's
            // progress handler.
            var timer = new Timer(_ => progress.Report(pipeline.Progress),
                null, TimeSpan.FromMilliseconds(500), TimeSpan.FromMilliseconds(250)
            );

            // The run's exception is held until the timer is disposed, so no report fires after
            // the run. It is then rethrown with its original stack trace.
            Exception executeEx = null;
            try
            {
                await pipeline.RunAsync(ct).ConfigureAwait(false);
                watch.Stop();
                // SessionResult is set only when the run finishes without throwing.
                SessionResult = pipeline.SessionResult;
                _logger.LogInformation("[{id}] Export completed in {Elapsed}", ToShortGuid(Id), watch.Elapsed);
            }
            catch (Exception ex)
            {
                executeEx = ex;
            }

            if (timer != null)
                await timer.DisposeAsync();

            if (executeEx != null)
                ExceptionDispatchInfo.Capture(executeEx).Throw();
        }
        catch (OperationCanceledException)
        {
            // Every failure path aborts the current upload session before rethrowing. Cancellation
            // and PipelineException keep their type, and anything else is logged and wrapped as a
            // Job error below.
            _logger.LogInformation("[{id}] Export canceled", ToShortGuid(Id));
            await AbortSessionAsync();
            throw;
        }
        catch (PipelineException)
        {
            await AbortSessionAsync();
            throw;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "[{id}] Failed on export job", ToShortGuid(Id));
            await AbortSessionAsync();
            throw new PipelineException([PipelineError.FromException("Job", ex, true)]);
        }
        finally
        {
            // Null when creation failed; in that case CreatePipeline already disposed the demuxer.
            pipeline?.Dispose();
        }
    }

    /// <summary>
    /// Abort errors are swallowed so they never replace the exception that ExecuteAsync is
    /// rethrowing.
    /// </summary>
    private async Task AbortSessionAsync()
    {
        if (_sessionProvider == null) return;
        try
        {
            await _sessionProvider.AbortCurrentAsync();
        }
        catch
        {
        }
    }

    private string GetChannelExportFileName(
        string channelName, int channelIndex,
        DateTime startPosition, DateTime endPosition
    ) {
        var name = RemoveChars(channelName);
        // A name that is empty after stripping falls back to one built from the one-based channel
        // index, so channel 0 shows as 1.
        name = string.IsNullOrEmpty(name) ? $"Канал {channelIndex + 1}" : name;

        // For a same-day range the end shows time only. "s" gives the sortable date-time and "T"
        // the current culture's long time. Colons then become dots so the file name holds none.
        var dtStr = startPosition.Date == endPosition.Date
            ? $"{startPosition:s}-{endPosition:T}"
            : $"{startPosition:s}-{endPosition:s}";
        dtStr = dtStr.Replace(':', '.');
        return "Экспорт " + name + " " + dtStr;
    }

    private static string RemoveChars(string cameraName)
    {
        if (string.IsNullOrEmpty(cameraName))
            return cameraName;

        // Removes / " : * < > | ? from the channel name; inside this character class the escaped
        // slash matches a forward slash.
        cameraName = new Regex("[\\/\":*<>|?]").Replace(cameraName, "");
        return cameraName;
    }

    /// <summary>
    /// Builds a short log tag by reading the GUID's first four bytes as an Int32 and printing it in
    /// hex, at most eight digits; null prints as 0.
    /// </summary>
    private static string ToShortGuid(Guid? guid)
    {
        if (!guid.HasValue)
            return BitConverter.ToInt32([0, 0, 0, 0]).ToString("x");

        return BitConverter.ToInt32(guid?.ToByteArray()[..4]).ToString("x");
    }

    private static FFmpeg.AutoGen.AVCodecID Convert(OutputCodec codec)
    {
        // Only H264 and H265 map to FFmpeg codec IDs; any other value yields AV_CODEC_ID_NONE.
        return codec switch
        {
            OutputCodec.H264 => FFmpeg.AutoGen.AVCodecID.AV_CODEC_ID_H264,
            OutputCodec.H265 => FFmpeg.AutoGen.AVCodecID.AV_CODEC_ID_HEVC,
            _ => FFmpeg.AutoGen.AVCodecID.AV_CODEC_ID_NONE
        };
    }
}
