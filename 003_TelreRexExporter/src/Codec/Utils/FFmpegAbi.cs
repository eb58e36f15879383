using FFmpeg.AutoGen;

namespace TelreRex.Exporter.Codec.Utils;

/// <summary>
/// FFmpeg.AutoGen 7.1 declares the structs of FFmpeg 7.1, while Debian 12 ships FFmpeg 5.1
/// (libavformat 59, libavutil 57), which lays out AVStream, AVCodecContext and the tail of AVFrame
/// differently. The exporter sets codec contexts through AVOptions where FFmpeg has one; the few
/// fields it needs besides, and that moved, are reached here at the offsets of the loaded version
/// (those of the 5.1 headers when libavformat 59 is loaded, the bindings' own otherwise).
/// </summary>
internal static unsafe class FFmpegAbi
{
    private static readonly bool IsFFmpeg5 = ffmpeg.avformat_version() >> 16 == 59;

    public static AVCodecParameters* CodecParameters(AVStream* stream)
        => IsFFmpeg5 ? *(AVCodecParameters**)((byte*)stream + 208) : stream->codecpar;

    public static AVRational TimeBase(AVStream* stream)
        => IsFFmpeg5 ? *(AVRational*)((byte*)stream + 16) : stream->time_base;

    public static ref int SampleRate(AVFrame* frame)
        => ref IsFFmpeg5 ? ref *(int*)((byte*)frame + 208) : ref frame->sample_rate;

    public static AVChannelLayout* ChannelLayout(AVFrame* frame)
        => IsFFmpeg5 ? (AVChannelLayout*)((byte*)frame + 448) : &frame->ch_layout;

    public static ref AVSampleFormat SampleFormat(AVCodecContext* context)
        => ref IsFFmpeg5 ? ref *(AVSampleFormat*)((byte*)context + 360) : ref context->sample_fmt;

    public static ref AVRational FrameRate(AVCodecContext* context)
        => ref IsFFmpeg5 ? ref *(AVRational*)((byte*)context + 712) : ref context->framerate;
}
