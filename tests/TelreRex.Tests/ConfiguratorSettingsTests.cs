using TelreRex.IPCamsDesc;
using TelreRex.Settings;
using Xunit;

namespace TelreRex.Tests;

/// <summary>
/// The server and channel settings that the configurator edits, applied to the stand-in server.
/// </summary>
public class ConfiguratorSettingsTests
{
    [Fact]
    public async Task Discovery_login_of_the_ONVIF_cameras_is_written_and_watched()
    {
        using var standIn = new StandIn();
        var server = await standIn.ConnectAsync();
        var settings = new OnvifCamerasDiscoverySettings(server);
        Assert.Equal("admin", settings.Login);
        using var watcher = OnvifCamerasDiscoverySettings.CreateWatcher(server);
        var changes = 0;
        watcher.PropertyChanged += (_, _) => changes++;

        settings.Login = "installer";
        settings.Password = "secret";
        var applied = await server.ApplySettingsAsync(settings, null, false, StandIn.Timeout);

        await StandIn.WaitFor(() => server.Settings.OnvifCamPassword == "secret");
        Assert.Equal("\"installer\"", standIn.Server.Data.Get("server.onvifcamlogin"));
        Assert.Equal(applied, new OnvifCamerasDiscoverySettings(server));
        Assert.True(changes > 0);
        server.Close();
    }

    [Fact]
    public async Task An_auth_server_switched_off_writes_an_empty_address_and_keeps_the_typed_one()
    {
        using var standIn = new StandIn();
        var server = await standIn.ConnectAsync();
        var settings = server.GetAuthServerSettings();
        settings.IsEnabled = true;
        settings.Address = "10.1.1.1";
        await server.ApplySettingsAsync(settings, null, false, StandIn.Timeout);
        await StandIn.WaitFor(() => server.Settings.AuthServer.Address == "10.1.1.1");

        settings.IsEnabled = false;
        var applied = await server.ApplySettingsAsync(settings, null, false, StandIn.Timeout);

        await StandIn.WaitFor(() => string.IsNullOrEmpty(server.Settings.AuthServer.Address));
        Assert.Equal("10.1.1.1", applied.Address);
        Assert.False(server.GetAuthServerSettings().IsEnabled);
        server.Close();
    }

    [Fact]
    public async Task Camera_model_settings_write_only_the_values_that_differ()
    {
        using var standIn = new StandIn();
        var server = await standIn.ConnectAsync();
        var channel = server.Channels[0];
        var settings = IpCameraModelSettingsOnServer.Create(channel, new CameraModelDescriptions(), _ => null,
            (_, _) => throw new InvalidOperationException("not an ONVIF channel"));
        Assert.Equal(settings, IpCameraModelSettingsOnServer.Create(channel, new CameraModelDescriptions(), _ => null, null));

        var edited = settings.Clone();
        edited.PortRTSP = 8554;
        edited.Url = "rtsp://127.0.0.1/main";
        edited.IsPtzEnabled = false;
        var traced = new List<string>();
        await server.ApplySettingsAsync(edited, traced.Add, false, StandIn.Timeout);

        await StandIn.WaitFor(() => channel.Port == 8554);
        Assert.Equal(new[] { "video.input.[0].url=\"rtsp://127.0.0.1/main\"", "video.input.[0].port=8554" }, traced);
        Assert.NotEqual(settings, IpCameraModelSettingsOnServer.Create(channel, new CameraModelDescriptions(), _ => null, null));
        server.Close();
    }
}
