/*
 * Decodes a camera's per-channel stream report into two StreamStat values, one for the main stream
 * and one for the sub stream. A fixed 16-byte block of byte and 16-bit fields may be followed by
 * 32-bit traffic counters. The constructor fills local copies and assigns them at the end, because
 * StreamStat is a struct exposed through get-only properties.
 */
using System;
using JetBrains.Annotations;

namespace TelreRex;

/// <summary>
/// A value type, so Main and Sub hand out copies, and editing a returned copy does not change the
/// message.
/// </summary>
struct StreamStat
{
    public int Fps;
    public int Gov;
    public int Width;
    public int Height;
    public int TrafficKeyFrames;
    public int TrafficDeltaFrames;
    public ImageCodecType Codec;

    public override string ToString()
    {
        return $"{Width}x{Height}@{Fps}";
    }
}

class CameraStatistics : BinaryMessage
{
    private int Version { get; }
    public int ChannelID { get; }
    public StreamStat Main { get; }
    public StreamStat Sub { get; }

    public CameraStatistics([NotNull] byte[] data) : base(data)
    {
        StreamStat main, sub;
        main = new StreamStat();
        sub = new StreamStat();
        // Fields alternate main then sub: bytes 2–7 hold the codec, fps and Gov pairs, and bytes
        // 8–15 hold the 16-bit width and height pairs, read in host byte order.
        Version = data[0];
        ChannelID = data[1];
        main.Codec = ParseCodecType(data[2]);
        sub.Codec = ParseCodecType(data[3]);
        main.Fps = data[4];
        sub.Fps = data[5];
        main.Gov = data[6];
        sub.Gov = data[7];
        main.Width = BitConverter.ToInt16(data, 8);
        sub.Width = BitConverter.ToInt16(data, 10);
        main.Height = BitConverter.ToInt16(data, 12);
        sub.Height = BitConverter.ToInt16(data, 14);
        // The traffic counters occupy bytes 16–31; a 16-byte packet leaves them at zero.
        if (data.Length > 16)
        {
            main.TrafficKeyFrames = BitConverter.ToInt32(data, 16);
            sub.TrafficKeyFrames = BitConverter.ToInt32(data, 20);
            main.TrafficDeltaFrames = BitConverter.ToInt32(data, 24);
            sub.TrafficDeltaFrames = BitConverter.ToInt32(data, 28);
        }

        Main = main;
        Sub = sub;
    }

    /// <summary>
    /// Codes 0, 1 and 2 map to H264, H265 and Mjpeg; any other byte falls back to H264.
    /// </summary>
    private ImageCodecType ParseCodecType(byte codec)
    {
        if (codec == 0)
        {
            return ImageCodecType.H264;
        }

        if (codec == 1)
        {
            return ImageCodecType.H265;
        }

        if (codec == 2)
        {
            return ImageCodecType.Mjpeg;
        }

        return ImageCodecType.H264;
    }

    public override string ToString()
    {
        return $"{ChannelID}: \r\n\t{Main} \r\n\t{Sub}";
    }
}
