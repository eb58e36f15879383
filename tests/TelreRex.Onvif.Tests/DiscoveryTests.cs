using System.Net;
using TelreRex.Settings.Onvif;
using Xunit;

namespace TelreRex.Onvif.Tests;

public class DiscoveryTests
{
    [Fact]
    public async Task A_probe_through_the_server_finds_the_camera_whose_streams_are_then_read()
    {
        using var rig = await OnvifRig.StartAsync();
        var found = new TaskCompletionSource<(string Name, Uri Uri)>();
        using var session = new DiscoverySession(rig.Client, (name, uri) => found.TrySetResult((name, uri)));
        session.SendDiscoveryMessage();
        var (name, uri) = await found.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(("StandInCamera", new Uri($"http://127.0.0.1:{rig.Camera.HttpPort}")), (name, uri));

        // The found address with the camera's login, on a channel that does not hold the camera yet.
        using var configurator = new OnvifCameraConfigurator(rig.Client.Channels[1], uri, new NetworkCredential("admin", "secret"), null);
        var primary = await configurator.GetPrimarySettingsAsync(OnvifRig.Timeout);
        Assert.Equal(("Profile_1", "VideoSource_1", 554, 80), (primary.OnvifProfileToken, primary.OnvifVideoSourceToken, primary.PortRTSP, primary.PortHTTP));
        Assert.Equal((true, "onvif/event_service"), (primary.Events_PullPointSupport, primary.Events_XAddr));
        // Widest stream first.
        Assert.Equal([("Profile_1/stream", VideoEncoding.H264), ("Profile_2/stream", VideoEncoding.JPEG)],
            primary.PossibleUrls.Select(u => (u.Uri, u.VideoEncoding)));
    }

    [Fact]
    public async Task The_server_lists_the_cameras_it_found_until_cleared()
    {
        using var rig = await OnvifRig.StartAsync();
        rig.Camera.Name = "Gate%20camera";
        using var service = rig.Client.CreateOnvifCamerasDiscoveryService();
        service.Discovery();

        IReadOnlyList<DiscoveredOnvifCamera> cameras = [];
        var deadline = DateTime.UtcNow.AddSeconds(10);
        while ((cameras = await service.GetDiscoveredOnvifCamerasAsync(OnvifRig.Timeout)).Count == 0 && DateTime.UtcNow < deadline)
            await Task.Delay(50);
        var camera = Assert.Single(cameras);
        // The name comes URL-encoded; the channel that already takes the camera is the first one.
        Assert.Equal(("127.0.0.1", rig.Camera.HttpPort, "Gate camera", "00:11:22:33:44:55", false, 0),
            (camera.Address, camera.Port, camera.Name, camera.HwAddr, camera.HwConflict, camera.CamIndex));

        service.Clear();
        Assert.Empty(await service.GetDiscoveredOnvifCamerasAsync(OnvifRig.Timeout));
    }

    [Fact]
    public async Task A_login_lent_for_an_address_change_is_unset_again_when_the_server_had_none()
    {
        using var rig = await OnvifRig.StartAsync();
        rig.Server.Data.Remove("server.onvifcamlogin");
        var client = new DirectConnectedServer("127.0.0.1", (ushort)rig.Server.Port, new NetworkCredential("root", "root"));
        await client.ConnectAsync(OnvifRig.Timeout);

        async Task<string?> LoginOnceItIs(string? expected)
        {
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (rig.Server.Data.Get("server.onvifcamlogin") != expected && DateTime.UtcNow < deadline)
                await Task.Delay(50);
            return rig.Server.Data.Get("server.onvifcamlogin");
        }

        using (client.CreateChangeCameraIpService(credential: new NetworkCredential("installer", "secret")))
            Assert.Equal("\"installer\"", await LoginOnceItIs("\"installer\""));
        Assert.Null(await LoginOnceItIs(null));
        client.Close();
    }

    [Fact]
    public async Task Only_a_64_bit_server_lists_cameras()
    {
        using var rig = await OnvifRig.StartAsync(version: "5.2.0.0");
        using var service = rig.Client.CreateOnvifCamerasDiscoveryService();

        Assert.Throws<NotSupportedException>(service.Discovery);
        await Assert.ThrowsAsync<NotSupportedException>(() => service.GetDiscoveredOnvifCamerasAsync(OnvifRig.Timeout));
    }
}
