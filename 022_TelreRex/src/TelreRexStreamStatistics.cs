using System.Drawing;

namespace TelreRex;

/// <summary>
/// One stream's figures as the server last reported them (frame rate, group of pictures, picture
/// size, traffic), with the codec when it is known.
/// </summary>
public class TelreRexStreamStatistics
{
    internal TelreRexStreamStatistics(StreamStat stat, ImageCodecType? codecType)
    {
        FPS = stat.Fps;
        GroupOfPictures = stat.Gov;
        PictureSize = new Size(stat.Width, stat.Height);
        TrafficKeyFrames = stat.TrafficKeyFrames;
        TrafficDeltaFrames = stat.TrafficDeltaFrames;
        CodecType = codecType;
    }

    internal TelreRexStreamStatistics(TelreRexStreamStatistics other, ImageCodecType? codecType)
    {
        FPS = other.FPS;
        GroupOfPictures = other.GroupOfPictures;
        PictureSize = other.PictureSize;
        TrafficKeyFrames = other.TrafficKeyFrames;
        TrafficDeltaFrames = other.TrafficDeltaFrames;
        CodecType = codecType;
    }

    public int FPS { get; }

    public int GroupOfPictures { get; }

    public Size PictureSize { get; }

    public int TrafficKeyFrames { get; }

    public int TrafficDeltaFrames { get; }

    public int Traffic => TrafficKeyFrames + TrafficDeltaFrames;

    public ImageCodecType? CodecType { get; }
}
