using TelreRex.Play.Video;

namespace TelreRex.Client.SDK;

/// <summary>
/// A picture that the server's analytics sent with the video of a channel (a depth picture).
/// </summary>
public class VideoAnalyticsMessage : ChannelMessage, IVideoAnalyticsMessage
{
    public bool IsKeyFrame { get; set; }

    public int KeyFrameIdx { get; set; }

    public int DeltaFrameIndex { get; set; }

    public Play.Decoding.ImageCodecType ImageCodecType { get; set; }
}
