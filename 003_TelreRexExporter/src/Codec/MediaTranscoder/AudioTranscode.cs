using FFmpeg.AutoGen;
using Microsoft.Extensions.Logging;
using TelreRex.Exporter.Codec.MediaDecoder;
using TelreRex.Exporter.Codec.Utils;
using TelreRex.Exporter.Core;

namespace TelreRex.Exporter.Codec.MediaTranscoder;

using TelreRex.Exporter.Codec.Common;

/// <summary>
/// Turns the archive's audio (G.711, G.726, PCM, AAC and the like) into AAC at one sample rate and
/// channel count. Silence packets become that much quiet; the output runs without gaps, timed by
/// the samples encoded.
/// </summary>
public sealed class AudioTranscode : TargetBlockBase<MediaPacket>
{
    private readonly ILogger _logger;
    private readonly Encoder _encoder;
    private Decoder? _decoder;
    private CodecType _decoderCodec;
    private unsafe SwrContext* _resampler;
    private unsafe AVAudioFifo* _fifo;
    private unsafe AVFrame* _frame;
    private long _samples;

    public unsafe AudioTranscode(ILogger<AudioTranscode> logger, int sampleRate, int channels) : base(logger)
    {
        _logger = logger;
        SampleRate = sampleRate;
        Channels = channels;
        _encoder = Encoder.OpenAudio(sampleRate, channels);
        _fifo = ffmpeg.av_audio_fifo_alloc(AVSampleFormat.AV_SAMPLE_FMT_FLTP, channels, 1);
        _frame = ffmpeg.av_frame_alloc();
    }

    public int SampleRate { get; }

    public int Channels { get; }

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

                if (packet.IsSilence)
                {
                    WriteSilence(packet.SilenceDuration);
                }
                else
                {
                    Decode(packet);
                }

                output = Encode(false);
            }

            await PushToOutputAsync(output, cancellationToken);
        }

        DrainDecoder();
        await PushToOutputAsync(Encode(true), cancellationToken);
    }

    private unsafe void Decode(MediaPacket packet)
    {
        if (_decoder is null || packet.AudioCodecType != _decoderCodec)
        {
            _decoder?.Dispose();
            _decoder = null;
            _decoder = new Decoder(_logger, StreamHelper.ToCodecId(packet.AudioCodecType), packet.SampleRate, 1,
                StreamHelper.BitsPerCodedSample(packet.AudioCodecType));
            _decoderCodec = packet.AudioCodecType;
        }

        _decoder.Send(packet.Packet);
        ReceiveDecoded();
    }

    private unsafe void DrainDecoder()
    {
        _decoder?.Send(null);
        ReceiveDecoded();
    }

    /// <summary>
    /// Resamples what the decoder has to planar float at the output rate and queues it.
    /// </summary>
    private unsafe void ReceiveDecoded()
    {
        while (_decoder != null && _decoder.Receive(_frame))
        {
            if (_resampler == null)
            {
                AVChannelLayout layout;
                ffmpeg.av_channel_layout_default(&layout, Channels);
                SwrContext* resampler = null;
                FFmpegException.ThrowIfError(ffmpeg.swr_alloc_set_opts2(&resampler, &layout, AVSampleFormat.AV_SAMPLE_FMT_FLTP,
                        SampleRate, FFmpegAbi.ChannelLayout(_frame), (AVSampleFormat)_frame->format,
                        FFmpegAbi.SampleRate(_frame), 0, null), "Resample", PipelineErrorCode.DecodingFailed);
                _resampler = resampler;
                FFmpegException.ThrowIfError(ffmpeg.swr_init(_resampler), "Resample", PipelineErrorCode.DecodingFailed);
            }

            var count = ffmpeg.swr_get_out_samples(_resampler, _frame->nb_samples);
            WriteSamples(count, buffer => ffmpeg.swr_convert(_resampler, buffer, count, _frame->extended_data, _frame->nb_samples));
            ffmpeg.av_frame_unref(_frame);
        }
    }

    private unsafe void WriteSilence(TimeSpan duration)
    {
        var count = (int)Math.Round(duration.TotalSeconds * SampleRate);
        WriteSamples(count, buffer =>
        {
            ffmpeg.av_samples_set_silence(buffer, 0, count, Channels, AVSampleFormat.AV_SAMPLE_FMT_FLTP);
            return count;
        });
    }

    private unsafe delegate int SampleSource(byte** buffer);

    private unsafe void WriteSamples(int capacity, SampleSource fill)
    {
        if (capacity <= 0)
        {
            return;
        }

        byte** buffer = null;
        FFmpegException.ThrowIfError(ffmpeg.av_samples_alloc_array_and_samples(&buffer, null, Channels, capacity,
            AVSampleFormat.AV_SAMPLE_FMT_FLTP, 0), "Audio buffer", PipelineErrorCode.EncodingFailed);
        try
        {
            var count = FFmpegException.ThrowIfError(fill(buffer), "Resample", PipelineErrorCode.DecodingFailed);
            ffmpeg.av_audio_fifo_write(_fifo, (void**)buffer, count);
        }
        finally
        {
            ffmpeg.av_freep(&buffer[0]);
            ffmpeg.av_freep(&buffer);
        }
    }

    /// <summary>
    /// Encodes every whole frame queued; at the end also the rest, and drains the encoder.
    /// </summary>
    private unsafe List<MediaPacket> Encode(bool end)
    {
        var output = new List<MediaPacket>();
        var frameSize = _encoder.FrameSize;
        int queued;
        while ((queued = ffmpeg.av_audio_fifo_size(_fifo)) >= frameSize || (end && queued > 0))
        {
            var frame = ffmpeg.av_frame_alloc();
            try
            {
                frame->nb_samples = Math.Min(frameSize, queued);
                frame->format = (int)AVSampleFormat.AV_SAMPLE_FMT_FLTP;
                ffmpeg.av_channel_layout_default(FFmpegAbi.ChannelLayout(frame), Channels);
                FFmpegAbi.SampleRate(frame) = SampleRate;
                FFmpegException.ThrowIfError(ffmpeg.av_frame_get_buffer(frame, 0), "Audio buffer",
                    PipelineErrorCode.EncodingFailed);
                ffmpeg.av_audio_fifo_read(_fifo, (void**)frame->extended_data, frame->nb_samples);
                frame->pts = _samples;
                _samples += frame->nb_samples;
                _encoder.Send(frame);
            }
            finally
            {
                ffmpeg.av_frame_free(&frame);
            }

            Receive(output);
        }

        if (end)
        {
            _encoder.Send(null);
            Receive(output);
        }

        return output;
    }

    private unsafe void Receive(List<MediaPacket> output)
    {
        while (true)
        {
            var packet = MediaPacket.AllocateEmpty();
            if (!_encoder.Receive(packet.Packet))
            {
                packet.Dispose();
                return;
            }

            ffmpeg.av_packet_rescale_ts(packet.Packet, _encoder.TimeBase, MediaPacket.TicksTimeBase);
            packet.MediaType = AVMediaType.AVMEDIA_TYPE_AUDIO;
            packet.StreamIndex = 1;
            output.Add(packet);
        }
    }

    public override unsafe void Dispose()
    {
        base.Dispose();
        _decoder?.Dispose();
        _encoder.Dispose();
        var resampler = _resampler;
        _resampler = null;
        ffmpeg.swr_free(&resampler);
        if (_fifo != null)
        {
            ffmpeg.av_audio_fifo_free(_fifo);
            _fifo = null;
        }

        var frame = _frame;
        _frame = null;
        ffmpeg.av_frame_free(&frame);
    }
}
