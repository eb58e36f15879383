using FFmpeg.AutoGen;
using Microsoft.Extensions.Logging;
using TelreRex.Exporter.Codec.MediaDecoder;
using TelreRex.Exporter.Codec.Models;
using TelreRex.Exporter.Codec.Utils;
using TelreRex.Exporter.Core;

namespace TelreRex.Exporter.Codec.MediaMuxer;

using TelreRex.Exporter.Codec.Common;

/// <summary>
/// Writes the export as fragmented MP4 (video, optional AAC audio, the source time as mov_text
/// subtitles) straight into the upload session, fragment by fragment, and completes the session at
/// the end. Copied video may need the stream headers of its first packet (a key frame), so then
/// the file starts with that packet.
/// </summary>
public sealed class Fmp4MuxerEngine : TargetBlockBase<MediaPacket>, IPipelineSink
{
    /// <summary>
    /// The 3GPP text sample description of a plain style: centred at the bottom, white, font "Serif".
    /// </summary>
    private static readonly byte[] MovTextHeader =
    [
        0, 0, 0, 0, 1, 0xFF, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0,
        0, 0, 0, 0, 0, 1, 0, 0x12, 0xFF, 0xFF, 0xFF, 0xFF,
        0, 0, 0, 0x12, (byte)'f', (byte)'t', (byte)'a', (byte)'b', 0, 1, 0, 1, 5,
        (byte)'S', (byte)'e', (byte)'r', (byte)'i', (byte)'f'
    ];

    private readonly VideoStreamParameters? _video;
    private readonly int _fragmentDurationMs;
    private readonly IUploadSessionProvider _sessions;
    private readonly SourceParameter _source;
    private readonly TimeSpan _duration;
    private readonly Guid _jobId;
    private readonly Fmp4AudioTrackParameters? _audio;
    private readonly MemoryStream _pending = new();
    private readonly avio_alloc_context_write_packet _write;
    private readonly long[] _lastDts = [long.MinValue, long.MinValue, long.MinValue];
    private unsafe AVFormatContext* _format;
    private unsafe AVIOContext* _io;
    private unsafe AVStream*[] _streams = [];
    private double _progress;

    internal unsafe Fmp4MuxerEngine(ILogger<Fmp4MuxerEngine> logger, VideoStreamParameters? video, int fragmentDurationMs,
        IUploadSessionProvider sessions, SourceParameter source, TimeSpan duration, Guid jobId, Fmp4AudioTrackParameters? audio)
        : base(logger)
    {
        _video = video;
        _fragmentDurationMs = fragmentDurationMs;
        _sessions = sessions;
        _source = source;
        _duration = duration;
        _jobId = jobId;
        _audio = audio;
        _write = Write;
    }

    public double Progress => _progress;

    public IUploadSessionResult? SessionResult { get; private set; }

    protected override async Task ProcessAsync(CancellationToken cancellationToken)
    {
        if (_video != null)
        {
            WriteHeader(null);
        }

        await foreach (var packet in ReadInputAsync(cancellationToken))
        {
            using (packet)
            {
                if (!IsOpen && packet.MediaType == AVMediaType.AVMEDIA_TYPE_VIDEO)
                {
                    WriteHeader(packet);
                }

                WritePacket(packet);
            }

            await FlushAsync(cancellationToken);
        }

        WriteTrailer();
        await FlushAsync(cancellationToken);
        SessionResult = await _sessions.Current.CompleteAsync(cancellationToken);
        _progress = 100;
        Logger.LogInformation("[{Job}] Export written to {Location}", _jobId, _sessions.Current.Location);
    }

    private unsafe bool IsOpen => _format != null;

    private unsafe void WriteTrailer()
    {
        if (_format == null)
        {
            throw new FFmpegException("No video to export", PipelineErrorCode.NoFrames);
        }

        FFmpegException.ThrowIfError(ffmpeg.av_write_trailer(_format), "Finish MP4", PipelineErrorCode.MuxingFailed);
    }

    /// <summary>
    /// Sets up the tracks and writes the file header (an empty moov). Video comes either from the
    /// encoder's parameters or, copied, from the source with the first packet as its stream header.
    /// </summary>
    private unsafe void WriteHeader(MediaPacket? firstVideoPacket)
    {
        AVFormatContext* format = null;
        FFmpegException.ThrowIfError(ffmpeg.avformat_alloc_output_context2(&format, null, "mp4", null), "Open MP4",
            PipelineErrorCode.MuxingFailed);
        _format = format;
        const int bufferSize = 64 * 1024;
        _io = ffmpeg.avio_alloc_context((byte*)ffmpeg.av_malloc(bufferSize), bufferSize, 1, null, null, _write, null);
        _format->pb = _io;

        var streams = new List<nint>();
        var video = AddStream(streams);
        if (_video != null)
        {
            ffmpeg.avcodec_parameters_copy(video, _video.Parameters);
        }
        else
        {
            CopiedVideoParameters(video, firstVideoPacket!.Packet);
        }

        if (_audio != null)
        {
            using var encoder = Encoder.OpenAudio(_audio.SampleRate, _audio.Channels);
            using var parameters = encoder.CreateParameters();
            ffmpeg.avcodec_parameters_copy(AddStream(streams), parameters.Parameters);
        }

        var subtitles = AddStream(streams);
        subtitles->codec_type = AVMediaType.AVMEDIA_TYPE_SUBTITLE;
        subtitles->codec_id = AVCodecID.AV_CODEC_ID_MOV_TEXT;
        SetExtradata(subtitles, MovTextHeader);
        _streams = new AVStream*[streams.Count];
        for (var i = 0; i < streams.Count; i++)
        {
            _streams[i] = (AVStream*)streams[i];
        }

        AVDictionary* options = null;
        ffmpeg.av_dict_set(&options, "movflags", "frag_keyframe+empty_moov+default_base_moof", 0);
        ffmpeg.av_dict_set_int(&options, "frag_duration", _fragmentDurationMs * 1000L, 0);
        var result = ffmpeg.avformat_write_header(_format, &options);
        ffmpeg.av_dict_free(&options);
        FFmpegException.ThrowIfError(result, "Write MP4 header", PipelineErrorCode.MuxingFailed);
    }

    private unsafe AVCodecParameters* AddStream(List<nint> streams)
    {
        var stream = ffmpeg.avformat_new_stream(_format, null);
        streams.Add((nint)stream);
        return FFmpegAbi.CodecParameters(stream);
    }

    private unsafe void CopiedVideoParameters(AVCodecParameters* parameters, AVPacket* firstPacket)
    {
        var context = ffmpeg.avcodec_alloc_context3(null);
        context->codec_type = AVMediaType.AVMEDIA_TYPE_VIDEO;
        context->codec_id = _source.VideoCodec;
        ffmpeg.av_opt_set_image_size(context, "video_size", _source.Video.Width, _source.Video.Height, 0);
        ffmpeg.av_opt_set_pixel_fmt(context, "pixel_format", _source.Video.PixelFormat, 0);
        ffmpeg.avcodec_parameters_from_context(parameters, context);
        ffmpeg.avcodec_free_context(&context);
        // MP4 keeps H.264's and H.265's parameter sets in the sample description (avcC, hvcC); the
        // muxer takes them from the first frame, which holds them.
        if (_source.VideoCodec is AVCodecID.AV_CODEC_ID_H264 or AVCodecID.AV_CODEC_ID_HEVC)
        {
            SetExtradata(parameters, new ReadOnlySpan<byte>(firstPacket->data, firstPacket->size));
        }
    }

    private static unsafe void SetExtradata(AVCodecParameters* parameters, ReadOnlySpan<byte> data)
    {
        parameters->extradata = (byte*)ffmpeg.av_mallocz((ulong)(data.Length + ffmpeg.AV_INPUT_BUFFER_PADDING_SIZE));
        parameters->extradata_size = data.Length;
        data.CopyTo(new Span<byte>(parameters->extradata, data.Length));
    }

    /// <summary>
    /// Puts a packet on its track: video 0, audio 1 (when there is audio), subtitles last. Silence
    /// and flush packets carry nothing and are passed over.
    /// </summary>
    private unsafe void WritePacket(MediaPacket packet)
    {
        var index = packet.MediaType switch
        {
            AVMediaType.AVMEDIA_TYPE_VIDEO => 0,
            AVMediaType.AVMEDIA_TYPE_AUDIO when _audio != null => 1,
            AVMediaType.AVMEDIA_TYPE_SUBTITLE => _streams.Length - 1,
            _ => -1
        };
        var data = packet.Packet;
        if (_format == null || index < 0 || data->size == 0)
        {
            return;
        }

        if (packet.MediaType != AVMediaType.AVMEDIA_TYPE_SUBTITLE)
        {
            _progress = Math.Clamp(packet.Timestamp * 100d / Math.Max(1, _duration.Ticks), 0, 100);
        }

        data->stream_index = index;
        if (data->dts == ffmpeg.AV_NOPTS_VALUE)
        {
            data->dts = data->pts;
        }

        // A video sample without a duration, last in its fragment, would never be shown: it lasts
        // one frame at the source's rate.
        if (index == 0 && data->duration <= 0)
        {
            data->duration = (long)(TimeSpan.TicksPerSecond / _source.AvgFps);
        }

        ffmpeg.av_packet_rescale_ts(data, MediaPacket.TicksTimeBase, FFmpegAbi.TimeBase(_streams[index]));
        // MP4 wants each track's times strictly rising.
        var lastDts = _lastDts[index];
        if (data->dts <= lastDts)
        {
            data->pts += lastDts + 1 - data->dts;
            data->dts = lastDts + 1;
        }

        _lastDts[index] = data->dts;
        FFmpegException.ThrowIfError(ffmpeg.av_interleaved_write_frame(_format, data), "Write MP4",
            PipelineErrorCode.MuxingFailed);
    }

    private unsafe int Write(void* opaque, byte* buffer, int size)
    {
        _pending.Write(new ReadOnlySpan<byte>(buffer, size));
        return size;
    }

    private async Task FlushAsync(CancellationToken cancellationToken)
    {
        if (_pending.Length == 0)
        {
            return;
        }

        var data = _pending.ToArray();
        _pending.SetLength(0);
        await _sessions.Current.WriteAsync(data, cancellationToken);
    }

    public override unsafe void Dispose()
    {
        base.Dispose();
        ffmpeg.avformat_free_context(_format);
        _format = null;
        if (_io != null)
        {
            ffmpeg.av_freep(&_io->buffer);
            var io = _io;
            _io = null;
            ffmpeg.avio_context_free(&io);
        }
    }
}
