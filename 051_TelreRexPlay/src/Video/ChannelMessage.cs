using TelreRex.Play;
using TelreRex.Play.Video;

namespace TelreRex.Client.SDK;

/// <summary>
/// A message of a channel's stream (a frame and the time it came). It stands here, the lowest
/// assembly that its users reach, the mobile app's net10.0 part among them; they import it from
/// TelreRex.Client.SDK.
/// </summary>
public abstract class ChannelMessage : IChannelMessage
{
    public DateTime Timestamp { get; set; }

    public IFrameData Data { get; set; }

    public int ChannelID { get; set; }

    /// <summary>
    /// The server that sent the message.
    /// </summary>
    public Marker Server { get; set; }

    public int SequenceID { get; set; }

    public ChannelMessageType MessageType { get; set; }

    /// <summary>
    /// A shallow copy: the frame data is shared.
    /// </summary>
    public ChannelMessage Clone() => (ChannelMessage)MemberwiseClone();
}
