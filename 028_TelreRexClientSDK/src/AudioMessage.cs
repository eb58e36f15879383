using TelreRex.Play;
using TelreRex.Play.Video;

namespace TelreRex.Client.SDK;

/// <summary>
/// A sound packet of one channel of a server; DataBytes and Offset point into the received buffer,
/// Data holds what the decoder takes.
/// </summary>
public class AudioMessage : ChannelMessage, IAudioMessage
{
    public int SubChannelID { get; set; }

    public int KeyFrameIdx { get; set; }

    public Play.Decoding.AudioCodecType AudioCodecType { get; set; }

    public int SampleRate { get; set; }

    public byte[] DataBytes { get; set; }

    public int Offset { get; set; }

    /// <summary>
    /// Data becomes the bytes from offset to the end.
    /// </summary>
    public void SetDataFromBytes(byte[] bytes, int offset = 0)
    {
        Data = FrameDataFactory.FromBytes(bytes, offset, bytes.Length - offset);
    }
}
