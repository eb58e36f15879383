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
    public async Task A_wrong_password_is_reported_as_invalid_credentials()
    {
        await using var device = new Device("admin", "secret");
        Uri address = await device.StartAsync();

        IServerFactory factory = new UnifiedServerPlugin().CreateFactory(null!);
        var server = await factory.TryCreateServerAsync(Marker.ForServer(factory.Scheme, address.Host, address.Port), new ServerReporter(), CancellationToken.None);
        var report = await server.ConnectAsync(new ServerConnectionInfo("admin", "wrong", ConnectionReportFactory.Instance), CancellationToken.None);

        Assert.Equal(ConnectionReportFactory.Instance.CreateInvalidCredential().GetType(), report.GetType());
        Assert.Equal(ServerState.Disconnected, server.ServerState);
    }
}
