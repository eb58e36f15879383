using System.Diagnostics;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using Xunit;

namespace TelreRex.FileServer.Tests;

public sealed class FileServerTests : IDisposable
{
    // Lower case: a marker keeps its host, the file's path, in lower case.
    private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "telrerex-files-" + Guid.NewGuid().ToString("N"))).FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    [Fact]
    public async Task An_mkv_file_is_found_and_plays_as_a_one_channel_camera()
    {
        var file = Path.Combine(_folder, "clip.mkv");
        using (var ffmpeg = Process.Start("ffmpeg", $"-v error -y -f lavfi -i color=c=green:size=176x144:rate=25 -t 0.4 -c:v libx264 -pix_fmt yuv420p \"{file}\""))
            await ffmpeg.WaitForExitAsync();
        File.WriteAllText(Path.Combine(_folder, "notes.txt"), "not a clip");
        var found = new List<DiscoveredServer>();
        var discovery = new ServerDiscovery(_folder);
        discovery.ServerDiscovered += (_, server) => found.Add(server);

        await discovery.DiscoverAsync(TimeSpan.Zero, CancellationToken.None);

        IServerFactory factory = new FileServerPlugin().CreateFactory(null!);
        var server = await factory.TryCreateServerAsync(Assert.Single(found).Marker, null!, CancellationToken.None);
        var report = await server!.ConnectAsync(new ServerConnectionInfo("", "", ConnectionReportFactory.Instance), CancellationToken.None);
        Assert.Equal(ConnectionReportFactory.Instance.CreateSuccess().GetType(), report.GetType());
        var channel = Assert.Single(server.Channels);
        using var live = channel.CreateRealtimeSubscription();
        await live.ConnectAsync(new ChannelConnectionInfo(ConnectionReportFactory.Instance), CancellationToken.None);

        var frame = (VideoMessage)await live.Messages.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal((Play.Decoding.ImageCodecType.H264, 0), (frame.ImageCodecType, frame.ChannelID));
    }
}
