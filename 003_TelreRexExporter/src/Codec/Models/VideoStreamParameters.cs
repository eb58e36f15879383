using FFmpeg.AutoGen;

namespace TelreRex.Exporter.Codec.Models;

/// <summary>
/// The codec parameters of an encoded video stream (codec, size, global header), as the muxer needs
/// them for its track, and the time base of its packets.
/// </summary>
public sealed unsafe class VideoStreamParameters(AVCodecParameters* parameters, AVRational timeBase) : IDisposable
{
    private AVCodecParameters* _parameters = parameters;

    public AVCodecParameters* Parameters => _parameters;

    public AVRational TimeBase { get; } = timeBase;

    public void Dispose()
    {
        var parameters = _parameters;
        _parameters = null;
        ffmpeg.avcodec_parameters_free(&parameters);
    }
}
