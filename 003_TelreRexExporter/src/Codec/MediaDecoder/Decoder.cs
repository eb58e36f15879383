using FFmpeg.AutoGen;
using Microsoft.Extensions.Logging;
using TelreRex.Exporter.Core;

namespace TelreRex.Exporter.Codec.MediaDecoder;

using TelreRex.Exporter.Codec.Common;

/// <summary>
/// An FFmpeg decoder: packets in, frames out. A packet that does not decode is logged and skipped,
/// so one damaged frame does not end an export.
/// </summary>
internal sealed unsafe class Decoder : IDisposable
{
    private readonly ILogger _logger;
    private AVCodecContext* _context;

    /// <param name="sampleRate">Audio only: the rate the stream is recorded at.</param>
    /// <param name="channels">Audio only: the channel count, in the default layout for that count.</param>
    /// <param name="bitsPerCodedSample">G.726 only: 2 to 5 bits per sample.</param>
    public Decoder(ILogger logger, AVCodecID codecId, int sampleRate = 0, int channels = 0, int bitsPerCodedSample = 0)
    {
        _logger = logger;
        var codec = ffmpeg.avcodec_find_decoder(codecId);
        if (codec == null)
        {
            throw new FFmpegException($"No decoder for {codecId}", PipelineErrorCode.DecodingFailed);
        }

        _context = ffmpeg.avcodec_alloc_context3(codec);
        ffmpeg.av_opt_set_q(_context, "pkt_timebase", MediaPacket.TicksTimeBase, 0);
        if (sampleRate > 0)
        {
            ffmpeg.av_opt_set_int(_context, "ar", sampleRate, 0);
        }

        if (channels > 0)
        {
            AVChannelLayout layout;
            ffmpeg.av_channel_layout_default(&layout, channels);
            ffmpeg.av_opt_set_chlayout(_context, "ch_layout", &layout, 0);
        }

        if (bitsPerCodedSample > 0)
        {
            ffmpeg.av_opt_set_int(_context, "bits_per_coded_sample", bitsPerCodedSample, 0);
        }

        try
        {
            FFmpegException.ThrowIfError(ffmpeg.avcodec_open2(_context, codec, null), $"Open {codecId} decoder",
                PipelineErrorCode.DecodingFailed);
        }
        catch
        {
            Dispose();
            throw;
        }
    }

    /// <summary>
    /// Sends a packet, or null to drain the decoder at the end of the stream.
    /// </summary>
    public void Send(AVPacket* packet)
    {
        var result = ffmpeg.avcodec_send_packet(_context, packet);
        if (result == ffmpeg.AVERROR_INVALIDDATA)
        {
            _logger.LogWarning("Skipped a packet the decoder could not read");
            return;
        }

        if (result != ffmpeg.AVERROR_EOF)
        {
            FFmpegException.ThrowIfError(result, "Decode", PipelineErrorCode.DecodingFailed);
        }
    }

    /// <summary>
    /// Takes the next decoded frame; false when the decoder needs more input or is drained.
    /// </summary>
    public bool Receive(AVFrame* frame)
    {
        var result = ffmpeg.avcodec_receive_frame(_context, frame);
        if (result == ffmpeg.AVERROR(ffmpeg.EAGAIN) || result == ffmpeg.AVERROR_EOF)
        {
            return false;
        }

        if (result == ffmpeg.AVERROR_INVALIDDATA)
        {
            _logger.LogWarning("Skipped a frame the decoder could not read");
            return Receive(frame);
        }

        FFmpegException.ThrowIfError(result, "Decode", PipelineErrorCode.DecodingFailed);
        return true;
    }

    public void Dispose()
    {
        var context = _context;
        _context = null;
        ffmpeg.avcodec_free_context(&context);
    }
}
