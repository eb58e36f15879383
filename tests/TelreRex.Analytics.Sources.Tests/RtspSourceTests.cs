using System.Buffers.Binary;
using System.IO.Compression;
using System.Runtime.InteropServices;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Helpers;
using TelreRex.Codec;

namespace TelreRex.Analytics.Sources.Tests;

public class RtspSourceTests
{
    private const int DepthWidth = 16, DepthHeight = 12;

    /// <summary>
    /// A 3D camera's stream: ffmpeg's H.264 test pattern, each access unit led by an SEI unit that
    /// carries the depth picture (every sample 1500 mm), as the codec's DepthFrameData.
    /// </summary>
    private static List<IReadOnlyList<byte[]>> CameraStream(int frames)
    {
        var stream = File.ReadAllBytes(Media.Make(Media.Pattern(frames) + " -c:v libx264 -bf 0 -g 10 -x264-params aud=1 -pix_fmt yuv420p -f h264",
            Path.Combine(Media.NewFolder(), "color.h264")));
        var units = new List<IReadOnlyList<byte[]>>();
        foreach (var nal in SplitNalUnits(stream))
        {
            switch (nal[0] & 0x1F)
            {
                case 9:
                    units.Add(new List<byte[]> { DepthSei() });
                    break;
                case 6:
                    break;
                default:
                    ((List<byte[]>)units[^1]).Add(nal);
                    break;
            }
        }
        return units;
    }

    private static IEnumerable<byte[]> SplitNalUnits(byte[] stream)
    {
        var starts = new List<int>();
        for (var i = 0; i + 2 < stream.Length; i++)
            if (stream[i] == 0 && stream[i + 1] == 0 && stream[i + 2] == 1)
                starts.Add(i + 3);
        for (var n = 0; n < starts.Count; n++)
        {
            var end = n + 1 < starts.Count ? starts[n + 1] - 3 : stream.Length;
            while (end > starts[n] && stream[end - 1] == 0)
                end--;
            yield return stream[starts[n]..end];
        }
    }

    private static byte[] DepthSei()
    {
        var samples = new byte[DepthWidth * DepthHeight * 2];
        for (var i = 0; i < samples.Length; i += 2)
            BinaryPrimitives.WriteUInt16LittleEndian(samples.AsSpan(i), 1500);
        var packed = new MemoryStream();
        using (var zlib = new ZLibStream(packed, CompressionLevel.Optimal, true))
            zlib.Write(samples);
        var header = new byte[12];
        BinaryPrimitives.WriteInt32LittleEndian(header, (int)CodecType.DepthH1265);
        BinaryPrimitives.WriteInt32LittleEndian(header.AsSpan(4), DepthWidth);
        BinaryPrimitives.WriteInt32LittleEndian(header.AsSpan(8), DepthHeight);
        var payload = DepthFrameData.InternalUuid.Concat(header).Concat(packed.ToArray()).ToArray();

        // SEI, user data unregistered, its size in 255-steps, the payload with emulation
        // prevention bytes, the stop bit.
        var sei = new List<byte> { 0x06, 0x05 };
        for (var size = payload.Length; ; size -= 255)
        {
            sei.Add((byte)Math.Min(size, 255));
            if (size < 255)
                break;
        }
        var zeros = 0;
        foreach (var b in payload)
        {
            if (zeros >= 2 && b <= 3)
            {
                sei.Add(3);
                zeros = 0;
            }
            sei.Add(b);
            zeros = b == 0 ? zeros + 1 : 0;
        }
        sei.Add(0x80);
        return sei.ToArray();
    }

    [Fact]
    public void A_3D_camera_gives_colour_and_depth_of_each_frame()
    {
        using var camera = new RtspCamera(CameraStream(5));
        using var source = Plugins.Factory().CreateVideoSource(new Uri($"camera3d://127.0.0.1:{camera.Port}/stream"));

        var frames = Plugins.Read(source, 5);

        Assert.True(frames.Count >= 4, $"{frames.Count} frames");
        Assert.True(source.IsOpen);
        var frame = frames[^1];
        Assert.Equal((160, 120), (frame.Raster.Width, frame.Raster.Height));
        Assert.Equal((DepthWidth, DepthHeight), (frame.Depth!.Width, frame.Depth.Height));
        // 1.5 m on the colour ramp: 150 steps of green, blue falling from 255.
        Assert.Equal(new byte[] { 105, 150, 0 }, new[] { Marshal.ReadByte(frame.Depth.Plane0), Marshal.ReadByte(frame.Depth.Plane0, 1), Marshal.ReadByte(frame.Depth.Plane0, 2) });
        Assert.Equal(Core.ImageCodecType.H264, frame.SourceImage!.ImageCodecType);
    }

    [Fact]
    public void The_depth_SEI_gives_its_payload_without_the_stop_bit()
    {
        var sei = DepthSei();

        Assert.True(NalUnitParser.ReadSeiData(new byte[] { 0, 0, 0, 1 }.Concat(sei).ToArray(), out var userData));
        Assert.Equal(RbspConversion.Decode(sei[3..^1]), userData.ToArray());
    }

    [Fact]
    public void Without_a_camera_the_source_stays_closed()
    {
        int port;
        using (var camera = new RtspCamera(CameraStream(1)))
            port = camera.Port;
        using var source = Plugins.Factory().CreateVideoSource(new Uri($"camera3d://127.0.0.1:{port}/stream"));

        for (var i = 0; i < 20; i++)
        {
            Assert.Null(source.QueryFrame());
            Thread.Sleep(10);
        }
        Assert.False(source.IsOpen);
    }
}
