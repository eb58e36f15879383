using TelreRex.Play;
using TelreRex.Play.Decoding;
using TelreRex.Play.Video;

namespace TelreRex.Client.SDK;

/// <summary>
/// An audio packet of one channel of a server (or of the client's microphone); Data holds the
/// encoded samples.
/// </summary>
public class AudioMessage : ChannelMessage, IAudioMessage
{
    public int ChannelID { get; set; }

    public Marker Server { get; set; }

    public int SubChannelID { get; set; }

    public int KeyFrameIdx { get; set; }

    public int SequenceID { get; set; }

    public Play.Decoding.AudioCodecType AudioCodecType { get; set; }

    public int SampleRate { get; set; }

    public byte[] DataBytes { get; set; }

    public int Offset { get; set; }

    /// <summary>
    /// Takes the bytes from offset on, without copying.
    /// </summary>
    public void SetDataFromBytes(byte[] bytes, int offset = 0)
    {
        DataBytes = bytes;
        Offset = offset;
        Data = FrameDataFactory.FromBytes(bytes, offset, bytes.Length - offset);
    }
}
