using TelreRex.Analytics.Sources.Tests;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.ServerPlugins.Tests;
using UnifiedVideoDevice;
using Xunit;

namespace TelreRex.UnifiedVideoServer.Tests;

public class UnifiedVideoServerTests
{
    [Fact]
    public async Task The_plugin_connects_to_the_device_and_gives_its_cameras_with_their_live_addresses()
    {
        await using var device = new Device("admin", "secret") { SerialNumber = "UV1234" };
        device.Cameras.Add(new DeviceCamera(0, 0, "Въезд") { HasPtz = true });
        device.Cameras.Add(new DeviceCamera(1, 1, "") { SignalLost = true });
        Uri address = await device.StartAsync();

        IServerFactory factory = new UnifiedServerPlugin().CreateFactory(null!);
        var server = await factory.TryCreateServerAsync(Marker.ForServer(factory.Scheme, address.Host, address.Port), new ServerReporter(), CancellationToken.None);
        var report = await server.ConnectAsync(new ServerConnectionInfo("admin", "secret", ConnectionReportFactory.Instance), CancellationToken.None);

        Assert.Equal(ConnectionReportFactory.Instance.CreateSuccess().GetType(), report.GetType());
        Assert.Equal((ServerState.Connected, "UV1234", factory.UniqueScheme), (server.ServerState, server.Uuid, server.UniqueMarker.ServerType));
        var channels = server.Channels.Cast<UnifiedChannel>().ToArray();
        Assert.Equal(new[] { "Въезд", "Канал 2" }, channels.Select(c => c.Name));
        Assert.Equal(new[] { true, false }, channels.Select(c => c.CanRealtimeVideo));
        Assert.Equal(new Uri("rtsp://127.0.0.1:554/live/ch1"), channels[1].LiveSource);
        server.Disconnect();
    }

    [Fact]
    public async Task A_wrong_password_or_a_cancelled_connect_is_reported_as_such()
    {
        await using var device = new Device("admin", "secret");
        Uri address = await device.StartAsync();
        IServerFactory factory = new UnifiedServerPlugin().CreateFactory(null!);

        async Task<IConnectionReport> ConnectAsync(string password, CancellationToken cancellationToken)
        {
            var server = await factory.TryCreateServerAsync(Marker.ForServer(factory.Scheme, address.Host, address.Port), new ServerReporter(), CancellationToken.None);
            var report = await server.ConnectAsync(new ServerConnectionInfo("admin", password, ConnectionReportFactory.Instance), cancellationToken);
            Assert.Equal(ServerState.Disconnected, server.ServerState);
            return report;
        }

        Assert.Equal(ConnectionReportFactory.Instance.CreateInvalidCredential().GetType(), (await ConnectAsync("wrong", CancellationToken.None)).GetType());
        Assert.Equal(ConnectionReportFactory.Instance.CreateNotResponding().GetType(), (await ConnectAsync("secret", new CancellationToken(true))).GetType());
    }

    [Fact]
    public async Task Two_live_channels_get_each_of_their_frames_and_end_when_the_camera_closes()
    {
        byte[][] parameterSets = [[0x67, 0x42, 0x00, 0x1E], [0x68, 0xCE, 0x3C, 0x80]];
        // Three groups of a key frame and four frames that follow it.
        using var camera = new RtspCamera(Enumerable.Range(0, 15)
            .Select(i => i % 5 == 0 ? [.. parameterSets, [0x65, 0x88, 0x84, (byte)i]] : (IReadOnlyList<byte[]>)[[0x41, 0x9A, 0x02, (byte)i]])
            .ToList());
        await using var device = new Device("admin", "secret");
        device.Cameras.Add(new DeviceCamera(0, 0, "Въезд"));
        device.Cameras.Add(new DeviceCamera(1, 1, "Выезд"));
        Uri address = await device.StartAsync();
        IServerFactory factory = new UnifiedServerPlugin().CreateFactory(null!);
        var server = await factory.TryCreateServerAsync(Marker.ForServer(factory.Scheme, address.Host, address.Port), new ServerReporter(), CancellationToken.None);
        await server.ConnectAsync(new ServerConnectionInfo("admin", "secret", ConnectionReportFactory.Instance), CancellationToken.None);

        var views = new List<IChannelInteraction>();
        foreach (var channel in server.Channels.Cast<UnifiedChannel>())
        {
            channel.LiveSource = new Uri($"rtsp://127.0.0.1:{camera.Port}/stream");
            views.Add(channel.CreateRealtimeSubscription());
            await views[^1].ConnectAsync(new ChannelConnectionInfo(ConnectionReportFactory.Instance), CancellationToken.None);
        }

        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(5));
        foreach (var view in views)
        {
            var frames = new List<VideoMessage>();
            while (frames.Count < 15)
                frames.Add((VideoMessage)await view.Messages.ReadAsync(timeout.Token));
            Assert.Equal(Enumerable.Range(0, 15).Select(i => i / 5 + 1), frames.Select(f => f.KeyFrameIdx));
        }

        camera.Dispose();
        // The end of the messages is what the player takes for a lost connection.
        foreach (var view in views)
            await view.Messages.Completion.WaitAsync(TimeSpan.FromSeconds(5));
        views.ForEach(view => view.Dispose());
        server.Disconnect();
    }
}
