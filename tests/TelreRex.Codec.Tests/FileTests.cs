using System.Runtime.InteropServices;
using Xunit;

namespace TelreRex.Codec.Tests;

public class FileTests
{
    private readonly string _file;

    public FileTests()
    {
        _file = Path.Combine(Media.NewFolder(), "clip.mp4");
        Media.Make("-f lavfi -i color=c=green:size=176x144:rate=25 -t 0.4 -c:v libx264 -pix_fmt yuv420p", _file);
    }

    [Fact]
    public void VideoFilePlayerPlaysEveryFrameAndSeeksBack()
    {
        using var player = new VideoFilePlayer(_file);
        Assert.Equal(25, player.GetFps(), 3);
        Assert.Equal(10, player.GetFrameCount());

        var times = new List<long>();
        for (var i = 0; i < 10; i++)
        {
            player.ProcessNextFrame(out var pts, out _);
            times.Add(pts);
        }
        var error = Assert.Throws<VideoPlayerException>(() => player.ProcessNextFrame(out _, out _));
        Assert.Equal(VideoPlayerException.FileCodeError.EndFile, error.Error);
        Assert.Equal(Enumerable.Range(0, 10).Select(i => 40L * i), times);

        Assert.True(player.Seek(0));
        player.ProcessNextFrame(out _, out _);
        var picture = player.GrabSource((w, h, f) => new DecodedFrame
        {
            Width = w, Height = h, PixelFormat = PixelFormat.BGRA, Stride0 = w * 4, Data0 = Marshal.AllocHGlobal(w * h * 4)
        });
        Assert.Equal((176, 144), (picture.Width, picture.Height));
        Marshal.FreeHGlobal(picture.Data0);
    }

    [Fact]
    public void MediaExtractorPacketsDecodeWithTheirParameters()
    {
        using var extractor = new MediaExtractor(_file);
        var packet = extractor.NextFrame();
        Assert.Equal(CodecType.H264, packet.Codec);

        using var decoder = new StreamDecoder2(packet.Codec, packet.DecoderParameters);
        Assert.True(decoder.Decode(new[] { packet.Data }));
        using var frame = new AVFrameHandle();
        for (var i = 1; !decoder.GetData(frame); i++)
            Assert.True(decoder.Decode(new[] { extractor.NextFrame().Data }), $"packet {i}");
        Assert.Equal((176, 144), frame.GetCurrentFrameSize());
    }
}
