using TelreRex.Exporter.Core;

namespace TelreRex.Exporter.Codec.MediaDecoder;

/// <summary>
/// A video frame; DeltaFrameIndex counts the frames since the last key frame.
/// </summary>
public sealed class VideoMessage : ChannelMessage
{
    public bool IsInvertedColors { get; set; }

    public bool IsKeyFrame { get; set; }

    public CodecType ImageCodecType { get; set; }

    public int DeltaFrameIndex { get; set; }
}
