using TelreRex.Analytics.Core;
using VideoServer;

namespace TelreRex.Analytics.Sources.Tests;

public class ArchiveSourceTests : IDisposable
{
    private static readonly DateTime RecordStart = new(2025, 3, 4, 10, 0, 0, DateTimeKind.Utc);
    private readonly VideoServerStandIn _server;

    /// <summary>
    /// The video-server stand-in with a minute of channel 0 recorded, a JPEG test pattern each second.
    /// </summary>
    public ArchiveSourceTests()
    {
        var folder = Media.NewFolder();
        var jpeg = File.ReadAllBytes(Media.Make(Media.Pattern(1) + " -c:v mjpeg -pix_fmt yuvj420p -f image2", Path.Combine(folder, "frame.jpg")));
        var data = Path.Combine(folder, "server.txt");
        File.WriteAllLines(data, new[]
        {
            "setting server.title1251=\"Archive\"", "setting server.inn=1234567890", "setting server.video.version=\"5.2.0.0\"",
            "setting server.hpro=1", "setting rkey=\"0\"", "setting server.time=0", "setting server.ip=\"127.0.0.1\"",
            "setting video.inputs=1", "setting video.ipcams=1", "setting video.input.[0].title1251=\"Gate\"",
            "setting video.input.[0].enabled=1", "setting server.access.read=1", "setting server.access.play=1",
            "user root root 101", $"record 0 {RecordStart:s} {RecordStart.AddMinutes(1):s}", "frame " + Convert.ToHexString(jpeg),
        });
        _server = new VideoServerStandIn(data);
        _server.Start();
    }

    private IVideoSource Open(string login, int seconds) => Plugins.Factory().CreateVideoSource(new Uri(
        $"telrerexarchive://{login}@127.0.0.1:{_server.Port}/0?starttime={RecordStart:s}Z&endtime={RecordStart.AddSeconds(seconds):s}Z"));

    [Fact]
    public void An_archive_plays_its_frames_from_start_to_end()
    {
        using var source = Open("root:root", 5);
        var ended = false;
        ((IFileSource)source).StreamEnded += _ => ended = true;

        var frames = new List<VideoFrame>();
        var until = DateTime.UtcNow.AddSeconds(20);
        while (!ended && DateTime.UtcNow < until)
        {
            if (source.QueryFrame() is { } frame)
                frames.Add(frame);
            else
                Thread.Sleep(10);
        }

        Assert.True(ended);
        Assert.InRange(frames[0].Timestamp.ToUniversalTime(), RecordStart, RecordStart.AddSeconds(1));
        Assert.Equal(TimeSpan.FromSeconds(1), frames[1].Timestamp - frames[0].Timestamp);
        Assert.InRange(frames.Count, 5, 7);
        Assert.All(frames, f => Assert.Equal((160, 120), (f.Raster.Width, f.Raster.Height)));
        Assert.Equal(Core.ImageCodecType.Jpeg, frames[0].SourceImage!.ImageCodecType);
        Assert.Equal("nvid://1234567890/0", source.UniqueLocation);
    }

    [Fact]
    public void An_archive_moved_back_whenever_it_ends_plays_again()
    {
        using var source = Open("root:root", 3);
        var ended = false;
        ((IFileSource)source).StreamEnded += file =>
        {
            ended = true;
            file.ChangePosition(file.Start);
        };

        // Frames that the server sent before it took the move may still end it again first.
        VideoFrame again = null;
        var until = DateTime.UtcNow.AddSeconds(20);
        while (again is null && DateTime.UtcNow < until)
        {
            if (source.QueryFrame() is { } frame)
                again = ended && frame.Timestamp.ToUniversalTime() < RecordStart.AddSeconds(1) ? frame : null;
            else
                Thread.Sleep(10);
        }

        Assert.NotNull(again);
    }

    [Fact]
    public void A_wrong_login_leaves_the_source_closed()
    {
        using var source = Open("root:wrong", 5);

        for (var i = 0; i < 100; i++)
        {
            Assert.Null(source.QueryFrame());
            Thread.Sleep(20);
        }
        Assert.False(source.IsOpen);
    }

    public void Dispose() => _server.Dispose();
}
