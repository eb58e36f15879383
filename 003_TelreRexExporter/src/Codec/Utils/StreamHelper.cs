using FFmpeg.AutoGen;
using Microsoft.Extensions.Logging.Abstractions;
using TelreRex.Exporter.Codec.MediaDecoder;
using TelreRex.Exporter.Codec.Models;
using TelreRex.Exporter.Core;

namespace TelreRex.Exporter.Codec.Utils;

using TelreRex.Exporter.Codec.Common;

/// <summary>
/// Stream properties read off the first messages of an archive channel, and the FFmpeg codecs that
/// the channel's codec types stand for.
/// </summary>
internal static unsafe class StreamHelper
{
    /// <summary>
    /// Decodes the first video frame (a key frame) to learn the picture's size and format.
    /// </summary>
    public static void GrabStreamProperties(VideoMessage message, out AVCodecID codecId, out FrameParameter frameParameter)
    {
        codecId = ToCodecId(message.ImageCodecType);
        using var decoder = new Decoder(NullLogger.Instance, codecId);
        using var packet = MediaPacket.Create(message.Data!, TimeSpan.Zero)
                           ?? throw new FFmpegException("Out of memory", PipelineErrorCode.DecodingFailed);
        var frame = ffmpeg.av_frame_alloc();
        try
        {
            decoder.Send(packet.Packet);
            decoder.Send(null);
            if (!decoder.Receive(frame))
            {
                throw new FFmpegException("The first video frame holds no picture", PipelineErrorCode.DecodingFailed);
            }

            frameParameter = new FrameParameter(frame->width, frame->height, (AVPixelFormat)frame->format);
        }
        finally
        {
            ffmpeg.av_frame_free(&frame);
        }
    }

    /// <summary>
    /// The archive's audio is mono at the rate each block carries.
    /// </summary>
    public static void GrabStreamProperties(AudioMessage message, out AVCodecID codecId, out AudioParameter audioParameter)
    {
        codecId = ToCodecId(message.AudioCodecType);
        audioParameter = new AudioParameter(message.SampleRate, 1);
    }

    public static AVCodecID ToCodecId(CodecType codecType) => codecType switch
    {
        CodecType.CodecIdH264 => AVCodecID.AV_CODEC_ID_H264,
        CodecType.CodecIdHevc => AVCodecID.AV_CODEC_ID_HEVC,
        CodecType.CodecIdMjpeg => AVCodecID.AV_CODEC_ID_MJPEG,
        CodecType.CodecIdMpeg4 => AVCodecID.AV_CODEC_ID_MPEG4,
        CodecType.CodecIdPcmS16Be => AVCodecID.AV_CODEC_ID_PCM_S16BE,
        CodecType.CodecName_PCM_ALAW => AVCodecID.AV_CODEC_ID_PCM_ALAW,
        CodecType.CodecIdPcmMulaw => AVCodecID.AV_CODEC_ID_PCM_MULAW,
        CodecType.CodecIdAdpcmG726_16 or CodecType.CodecIdAdpcmG726_24 or CodecType.CodecName_ADPCM_G721
            or CodecType.CodecName_ADPCM_G726_ => AVCodecID.AV_CODEC_ID_ADPCM_G726,
        CodecType.CodecIdAdpcmG722 => AVCodecID.AV_CODEC_ID_ADPCM_G722,
        CodecType.CodecName_G729 => AVCodecID.AV_CODEC_ID_G729,
        CodecType.CodecName_GSM6_10_ => AVCodecID.AV_CODEC_ID_GSM,
        CodecType.CodecName_AAC_ => AVCodecID.AV_CODEC_ID_AAC,
        CodecType.CodecName_MP3 => AVCodecID.AV_CODEC_ID_MP3,
        CodecType.CodecName_QCELP => AVCodecID.AV_CODEC_ID_QCELP,
        CodecType.CodecName_ADPCM_IMA_WAV_ => AVCodecID.AV_CODEC_ID_ADPCM_IMA_WAV,
        CodecType.CodecName_ADPCM_MS => AVCodecID.AV_CODEC_ID_ADPCM_MS,
        _ => AVCodecID.AV_CODEC_ID_NONE
    };

    /// <summary>
    /// The bits per sample of G.726 at 16, 24, 32 and 40 kbit/s; 0 for other codecs.
    /// </summary>
    public static int BitsPerCodedSample(CodecType codecType) => codecType switch
    {
        CodecType.CodecIdAdpcmG726_16 => 2,
        CodecType.CodecIdAdpcmG726_24 => 3,
        CodecType.CodecName_ADPCM_G721 => 4,
        CodecType.CodecName_ADPCM_G726_ => 5,
        _ => 0
    };
}
