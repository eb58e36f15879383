using System.Globalization;
using FFmpeg.AutoGen;
using Microsoft.Extensions.Logging;
using TelreRex.Exporter.Codec.MediaDecoder;
using TelreRex.Exporter.Codec.Models;
using TelreRex.Exporter.Core;

namespace TelreRex.Exporter.Codec.MediaTranscoder;

using TelreRex.Exporter.Codec.Common;

/// <summary>
/// Decodes the source's video, draws the watermark text across the middle of each picture and
/// encodes it again (H.264 or H.265, on a GPU when one is there). The encoder opens at once, at the
/// source's size, so that the muxer knows the output stream before the first frame arrives.
/// </summary>
public sealed class VideoTranscode : TargetBlockBase<MediaPacket>
{
    private readonly Decoder _decoder;
    private readonly Encoder _encoder;
    private readonly string _text;
    private readonly float _opacity;
    private readonly int _width;
    private readonly int _height;
    private unsafe AVFilterGraph* _graph;
    private unsafe AVFilterContext* _graphInput;
    private unsafe AVFilterContext* _graphOutput;
    private unsafe AVFrame* _frame;
    private unsafe AVFrame* _filtered;
    private long _lastPts = long.MinValue;

    public unsafe VideoTranscode(ILoggerFactory loggerFactory, SourceParameter source, AVCodecID outputCodec, string text, float opacity)
        : base(loggerFactory.CreateLogger<VideoTranscode>())
    {
        _text = text;
        _opacity = opacity;
        // yuv420p and nv12 want an even width and height.
        _width = source.Video.Width & ~1;
        _height = source.Video.Height & ~1;
        _decoder = new Decoder(loggerFactory.CreateLogger<Decoder>(), source.VideoCodec);
        try
        {
            _encoder = OpenEncoder(loggerFactory.CreateLogger<Encoder>(), outputCodec, source.AvgFps);
            OutputParameters = _encoder.CreateParameters();
        }
        catch
        {
            _decoder.Dispose();
            _encoder?.Dispose();
            throw;
        }

        _frame = ffmpeg.av_frame_alloc();
        _filtered = ffmpeg.av_frame_alloc();
    }

    public VideoStreamParameters OutputParameters { get; }

    private unsafe Encoder OpenEncoder(ILogger logger, AVCodecID codecId, double fps)
    {
        var software = ffmpeg.avcodec_find_encoder(codecId);
        var names = HardwareDeviceManager.GetEncoderNames(codecId);
        if (software != null)
        {
            names = names.Append(new string((sbyte*)software->name));
        }

        foreach (var name in names)
        {
            var encoder = Encoder.TryOpenVideo(logger, name, _width, _height, fps);
            if (encoder != null)
            {
                Logger.LogInformation("Encoding {Width}x{Height} with {Encoder}", _width, _height, name);
                return encoder;
            }
        }

        throw new FFmpegException($"No encoder opens for {codecId}", PipelineErrorCode.VideoTranscodingFailed);
    }

    protected override async Task ProcessAsync(CancellationToken cancellationToken)
    {
        await foreach (var packet in ReadInputAsync(cancellationToken))
        {
            List<MediaPacket> output;
            using (packet)
            {
                if (packet.IsFlush)
                {
                    continue;
                }

                output = Transcode(packet);
            }

            await PushToOutputAsync(output, cancellationToken);
        }

        await PushToOutputAsync(Transcode(null), cancellationToken);
    }

    /// <summary>
    /// Runs one packet (null: the end of the stream) through decoder, filters and encoder.
    /// </summary>
    private unsafe List<MediaPacket> Transcode(MediaPacket? packet)
    {
        var output = new List<MediaPacket>();
        _decoder.Send(packet is null ? null : packet.Packet);
        while (_decoder.Receive(_frame))
        {
            Filter(_frame, output);
            ffmpeg.av_frame_unref(_frame);
        }

        if (packet is null)
        {
            if (_graph != null)
            {
                Filter(null, output);
            }

            Encode(null, output);
        }

        return output;
    }

    private unsafe void Filter(AVFrame* frame, List<MediaPacket> output)
    {
        if (_graph == null)
        {
            CreateGraph(frame);
        }

        FFmpegException.ThrowIfError(ffmpeg.av_buffersrc_add_frame_flags(_graphInput, frame, 0), "Watermark",
            PipelineErrorCode.FilterFailed);
        while (true)
        {
            var result = ffmpeg.av_buffersink_get_frame(_graphOutput, _filtered);
            if (result == ffmpeg.AVERROR(ffmpeg.EAGAIN) || result == ffmpeg.AVERROR_EOF)
            {
                return;
            }

            FFmpegException.ThrowIfError(result, "Watermark", PipelineErrorCode.FilterFailed);
            Encode(_filtered, output);
            ffmpeg.av_frame_unref(_filtered);
        }
    }

    private unsafe void Encode(AVFrame* frame, List<MediaPacket> output)
    {
        if (frame != null)
        {
            // The encoder wants strictly rising times; a frame without one follows the last.
            var pts = frame->pts == ffmpeg.AV_NOPTS_VALUE
                ? _lastPts + 1
                : ffmpeg.av_rescale_q(frame->pts, MediaPacket.TicksTimeBase, _encoder.TimeBase);
            _lastPts = frame->pts = Math.Max(pts, _lastPts + 1);
            frame->pict_type = AVPictureType.AV_PICTURE_TYPE_NONE;
        }

        _encoder.Send(frame);
        while (true)
        {
            var packet = MediaPacket.AllocateEmpty();
            if (!_encoder.Receive(packet.Packet))
            {
                packet.Dispose();
                return;
            }

            ffmpeg.av_packet_rescale_ts(packet.Packet, _encoder.TimeBase, MediaPacket.TicksTimeBase);
            packet.MediaType = AVMediaType.AVMEDIA_TYPE_VIDEO;
            packet.StreamIndex = 0;
            output.Add(packet);
        }
    }

    /// <summary>
    /// buffer → drawtext → scale (to the encoder's size) → format (the encoder's) → buffersink, set
    /// up for the pictures the decoder gives.
    /// </summary>
    private unsafe void CreateGraph(AVFrame* frame)
    {
        _graph = ffmpeg.avfilter_graph_alloc();
        var sar = frame->sample_aspect_ratio;
        AVFilterContext* input, text, scale, format, output;
        Check(ffmpeg.avfilter_graph_create_filter(&input, ffmpeg.avfilter_get_by_name("buffer"), "in",
            FormattableString.Invariant(
                $"video_size={frame->width}x{frame->height}:pix_fmt={frame->format}:time_base=1/{TimeSpan.TicksPerSecond}:pixel_aspect={sar.num}/{Math.Max(1, sar.den)}"),
            null, _graph));

        text = ffmpeg.avfilter_graph_alloc_filter(_graph, ffmpeg.avfilter_get_by_name("drawtext"), "watermark");
        var opacity = _opacity.ToString("0.##", CultureInfo.InvariantCulture);
        foreach (var (key, value) in new[]
                 {
                     ("text", _text), ("expansion", "none"), ("fontsize", "h/12"), ("fontcolor", "white@" + opacity),
                     ("borderw", "2"), ("bordercolor", "black@" + opacity), ("x", "(w-text_w)/2"), ("y", "(h-text_h)/2")
                 })
        {
            Check(ffmpeg.av_opt_set(text, key, value, ffmpeg.AV_OPT_SEARCH_CHILDREN));
        }

        Check(ffmpeg.avfilter_init_str(text, null));
        Check(ffmpeg.avfilter_graph_create_filter(&scale, ffmpeg.avfilter_get_by_name("scale"), "scale",
            $"{_width}:{_height}", null, _graph));
        Check(ffmpeg.avfilter_graph_create_filter(&format, ffmpeg.avfilter_get_by_name("format"), "format",
            "pix_fmts=" + ffmpeg.av_get_pix_fmt_name(_encoder.PixelFormat), null, _graph));
        Check(ffmpeg.avfilter_graph_create_filter(&output, ffmpeg.avfilter_get_by_name("buffersink"), "out", null, null,
            _graph));
        Check(ffmpeg.avfilter_link(input, 0, text, 0));
        Check(ffmpeg.avfilter_link(text, 0, scale, 0));
        Check(ffmpeg.avfilter_link(scale, 0, format, 0));
        Check(ffmpeg.avfilter_link(format, 0, output, 0));
        Check(ffmpeg.avfilter_graph_config(_graph, null));
        _graphInput = input;
        _graphOutput = output;

        static void Check(int result) => FFmpegException.ThrowIfError(result, "Watermark", PipelineErrorCode.FilterFailed);
    }

    public override unsafe void Dispose()
    {
        base.Dispose();
        var graph = _graph;
        _graph = null;
        ffmpeg.avfilter_graph_free(&graph);
        var frame = _frame;
        _frame = null;
        ffmpeg.av_frame_free(&frame);
        frame = _filtered;
        _filtered = null;
        ffmpeg.av_frame_free(&frame);
        _decoder.Dispose();
        _encoder.Dispose();
        OutputParameters.Dispose();
    }
}
