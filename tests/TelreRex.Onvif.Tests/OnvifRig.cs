using System.Globalization;
using System.Net;
using OnvifCamera;
using TelreRex.Settings.Onvif;
using VideoServer;

namespace TelreRex.Onvif.Tests;

/// <summary>
/// The ONVIF path as the program joins it: a client connected to the video-server stand-in, whose
/// first channel is the stand-in camera. The server passes the client's requests on to the camera
/// and sends discovery probes to the camera's loopback port.
/// </summary>
public sealed class OnvifRig : IDisposable
{
    OnvifRig()
    {
    }

    public CameraServer Camera { get; } = new(0, 0, "admin", "secret");

    public VideoServerStandIn Server { get; } = new(Path.Combine(AppContext.BaseDirectory, "server.txt"));

    public DirectConnectedServer Client { get; private set; } = null!;

    public static CancellationToken Timeout => new CancellationTokenSource(TimeSpan.FromSeconds(20)).Token;

    /// <param name="version">The server's version; an odd minor number marks a 64-bit build.</param>
    public static async Task<OnvifRig> StartAsync(string cameraPassword = "secret", string version = "5.3.0.0")
    {
        var rig = new OnvifRig();
        rig.Camera.Start();
        var data = rig.Server.Data;
        data.Set("server.video.version", $"\"{version}\"");
        data.Set("server.onvifcampassword", "\"secret\"");
        data.Set("video.input.[0].portOnvif", rig.Camera.HttpPort.ToString(CultureInfo.InvariantCulture));
        data.Set("video.input.[0].cam_password", $"\"{cameraPassword}\"");
        rig.Server.Onvif.DiscoveryEndpoint = new IPEndPoint(IPAddress.Loopback, rig.Camera.DiscoveryPort);
        rig.Server.Start();
        rig.Client = new DirectConnectedServer("127.0.0.1", (ushort)rig.Server.Port, new NetworkCredential("root", "root"));
        await rig.Client.ConnectAsync(Timeout);
        return rig;
    }

    public OnvifCameraConfigurator Configurator() => new(Client.Channels[0], null);

    public void Dispose()
    {
        Client.Close();
        Server.Dispose();
        Camera.Dispose();
    }
}
