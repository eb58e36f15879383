using FFmpeg.AutoGen;

namespace TelreRex.Exporter.Codec.Models;

/// <summary>
/// What an archive source delivers: the channel's name, its video and (when asked for and present)
/// its audio, and the frame rate measured over the first seconds.
/// </summary>
public sealed record SourceParameter(
    string ChannelName,
    FrameParameter Video,
    AVCodecID VideoCodec,
    AudioParameter? Audio,
    AVCodecID AudioCodec,
    double AvgFps);
