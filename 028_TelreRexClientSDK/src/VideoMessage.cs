using TelreRex.Play.Video;

namespace TelreRex.Client.SDK;

/// <summary>
/// A video frame (or a control message of the video stream) of one channel of a server.
/// </summary>
public class VideoMessage : ChannelMessage, IVideoMessage
{
    public bool IsKeyFrame { get; set; }

    public int KeyFrameIdx { get; set; }

    public bool IsInvertedColors { get; set; }

    public bool IsSubstream { get; set; }

    public Play.Decoding.ImageCodecType ImageCodecType { get; set; }

    public IntPtr DecoderParameters { get; set; }

    public bool HasAlarm { get; set; }

    public Crop Crop { get; set; }

    public object? Tag { get; set; }
}
