using System.Globalization;
using FFmpeg.AutoGen;
using Microsoft.Extensions.Logging;
using TelreRex.Exporter.Codec.Common;
using TelreRex.Exporter.Codec.Models;
using TelreRex.Exporter.Codec.Utils;
using TelreRex.Exporter.Core;

namespace TelreRex.Exporter.Codec.MediaDecoder;

/// <summary>
/// An FFmpeg encoder: frames in, packets out. It writes its stream headers (SPS/PPS, AAC config)
/// once as a global header, which MP4 needs.
/// </summary>
internal sealed unsafe class Encoder : IDisposable
{
    private AVCodecContext* _context;

    private Encoder(AVCodecContext* context, AVRational timeBase, AVPixelFormat pixelFormat = AVPixelFormat.AV_PIX_FMT_NONE)
    {
        _context = context;
        TimeBase = timeBase;
        PixelFormat = pixelFormat;
    }

    public AVRational TimeBase { get; }

    /// <summary>
    /// The pictures a video encoder takes: nv12 for Quick Sync, yuv420p for the others.
    /// </summary>
    public AVPixelFormat PixelFormat { get; }

    public string Name => new((sbyte*)_context->codec->name);

    /// <summary>
    /// The samples an audio frame must hold.
    /// </summary>
    public int FrameSize
    {
        get
        {
            long value;
            ffmpeg.av_opt_get_int(_context, "frame_size", 0, &value);
            return (int)value;
        }
    }

    /// <summary>
    /// Opens the named encoder for pictures of the given size, or returns null when this machine has
    /// no such encoder or it does not open (no GPU, no driver).
    /// </summary>
    public static Encoder? TryOpenVideo(ILogger logger, string name, int width, int height, double fps)
    {
        var codec = ffmpeg.avcodec_find_encoder_by_name(name);
        if (codec == null)
        {
            return null;
        }

        var timeBase = new AVRational { num = 1, den = 90000 };
        var pixelFormat = name.EndsWith("_qsv") ? AVPixelFormat.AV_PIX_FMT_NV12 : AVPixelFormat.AV_PIX_FMT_YUV420P;
        var context = ffmpeg.avcodec_alloc_context3(codec);
        ffmpeg.av_opt_set_image_size(context, "video_size", width, height, 0);
        ffmpeg.av_opt_set_pixel_fmt(context, "pixel_format", pixelFormat, 0);
        ffmpeg.av_opt_set_q(context, "time_base", timeBase, 0);
        FFmpegAbi.FrameRate(context) = ffmpeg.av_d2q(fps, 1000);
        ffmpeg.av_opt_set_int(context, "g", Math.Max(1, (int)Math.Round(fps * 2)), 0);
        ffmpeg.av_opt_set_int(context, "bf", 0, 0);
        ffmpeg.av_opt_set(context, "flags", "+global_header", 0);

        AVDictionary* options = null;
        if (name is "libx264" or "libx265")
        {
            ffmpeg.av_dict_set(&options, "preset", "veryfast", 0);
        }

        var result = ffmpeg.avcodec_open2(context, codec, &options);
        ffmpeg.av_dict_free(&options);
        if (result < 0)
        {
            logger.LogInformation("Encoder {Name} did not open", name);
            ffmpeg.avcodec_free_context(&context);
            return null;
        }

        return new Encoder(context, timeBase, pixelFormat);
    }

    /// <summary>
    /// Opens the AAC encoder for planar float samples at the given rate and channel count.
    /// </summary>
    public static Encoder OpenAudio(int sampleRate, int channels)
    {
        var codec = ffmpeg.avcodec_find_encoder(AVCodecID.AV_CODEC_ID_AAC);
        var timeBase = new AVRational { num = 1, den = sampleRate };
        var context = ffmpeg.avcodec_alloc_context3(codec);
        ffmpeg.av_opt_set_int(context, "ar", sampleRate, 0);
        AVChannelLayout layout;
        ffmpeg.av_channel_layout_default(&layout, channels);
        ffmpeg.av_opt_set_chlayout(context, "ch_layout", &layout, 0);
        FFmpegAbi.SampleFormat(context) = AVSampleFormat.AV_SAMPLE_FMT_FLTP;
        ffmpeg.av_opt_set_q(context, "time_base", timeBase, 0);
        // AAC carries at most 6144 bits a channel in a frame of 1024 samples.
        ffmpeg.av_opt_set_int(context, "b", Math.Min(64000, 6 * sampleRate) * channels, 0);
        ffmpeg.av_opt_set(context, "flags", "+global_header", 0);

        var result = ffmpeg.avcodec_open2(context, codec, null);
        if (result < 0)
        {
            ffmpeg.avcodec_free_context(&context);
            FFmpegException.ThrowIfError(result, $"Open AAC encoder at {sampleRate.ToString(CultureInfo.InvariantCulture)} Hz",
                PipelineErrorCode.EncodingFailed);
        }

        return new Encoder(context, timeBase);
    }

    /// <summary>
    /// Sends a frame, or null to drain the encoder at the end of the stream.
    /// </summary>
    public void Send(AVFrame* frame)
    {
        var result = ffmpeg.avcodec_send_frame(_context, frame);
        if (result != ffmpeg.AVERROR_EOF)
        {
            FFmpegException.ThrowIfError(result, "Encode", PipelineErrorCode.EncodingFailed);
        }
    }

    /// <summary>
    /// Takes the next packet, its times in <see cref="TimeBase"/>; false when the encoder needs
    /// more input or is drained.
    /// </summary>
    public bool Receive(AVPacket* packet)
    {
        var result = ffmpeg.avcodec_receive_packet(_context, packet);
        if (result == ffmpeg.AVERROR(ffmpeg.EAGAIN) || result == ffmpeg.AVERROR_EOF)
        {
            return false;
        }

        FFmpegException.ThrowIfError(result, "Encode", PipelineErrorCode.EncodingFailed);
        return true;
    }

    /// <summary>
    /// The stream's codec parameters, global header included, for the muxer.
    /// </summary>
    public VideoStreamParameters CreateParameters()
    {
        var parameters = ffmpeg.avcodec_parameters_alloc();
        ffmpeg.avcodec_parameters_from_context(parameters, _context);
        return new VideoStreamParameters(parameters, TimeBase);
    }

    public void Dispose()
    {
        var context = _context;
        _context = null;
        ffmpeg.avcodec_free_context(&context);
    }
}
