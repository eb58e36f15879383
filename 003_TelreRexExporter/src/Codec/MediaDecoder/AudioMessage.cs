using TelreRex.Exporter.Core;
using TelreRex.Play;

namespace TelreRex.Exporter.Codec.MediaDecoder;

/// <summary>
/// An audio block; DataBytes and Offset point into the buffer it was received in.
/// </summary>
public sealed class AudioMessage : ChannelMessage
{
    public int SampleRate { get; set; }

    public CodecType AudioCodecType { get; set; }

    public byte[] DataBytes { get; set; } = [];

    public int Offset { get; set; }

    public void SetDataFromBytes(byte[] bytes, int offset)
    {
        Data = FrameDataFactory.FromBytes(bytes, offset, bytes.Length - offset);
    }
}
