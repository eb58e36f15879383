using TelreRex.Play;

namespace TelreRex.Exporter.Codec.MediaDecoder;

/// <summary>
/// A frame or audio block of one channel as it came from the video server, waiting in the archive
/// queue; Data is a copy of its payload.
/// </summary>
public abstract class ChannelMessage
{
    public IFrameData? Data { get; set; }

    public DateTime Timestamp { get; set; }

    public int ChannelId { get; set; }

    public string Server { get; set; } = string.Empty;

    public int KeyFrameIdx { get; set; }

    public int SequenceID { get; set; }
}
