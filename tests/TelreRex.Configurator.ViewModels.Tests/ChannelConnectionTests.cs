using OnvifCamera;
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Channels.Settings;
using TelreRex.Tests;
using Xunit;

namespace TelreRex.Configurator.ViewModels.Tests;

/// <summary>
/// A channel's connection set up over ONVIF, as the connection page does it: the camera's answers,
/// read through the channel's connection point, become the baseline of the channel's manual
/// settings.
/// </summary>
public class ChannelConnectionTests
{
    [Fact]
    public async Task The_camera_s_ONVIF_answers_become_the_channel_s_manual_settings()
    {
        using var camera = new CameraServer(0, 0, "admin", "secret");
        camera.Start();
        using var standIn = new StandIn();
        standIn.Server.Data.Set("server.video.version", "\"5.3.0.0\"");
        standIn.Server.Data.Set("video.input.[0].portOnvif", camera.HttpPort.ToString());
        standIn.Server.Data.Set("video.input.[0].cam_password", "\"secret\"");
        var channel = (await RecordingModeTests.ConnectAsync(standIn))[0];
        var connection = new ChannelConnectionSettingsDescriptor(channel);
        using var connectionPoint = connection.CreateOnvifConnectionSettings();

        using var onvif = await new ChannelOnvifSettingsDescriptor(channel, connectionPoint).CreateOnvifSettingsAsync(null, StandIn.Timeout);
        using var manual = connection.CreateManualSettings(new CameraModelDescriptionsService(), connectionPoint, new Reporter());
        Assert.NotEqual(onvif.Url1.Uri, manual.Url1);
        manual.GrabPropertiesFrom(onvif);

        Assert.NotEmpty(onvif.PossibleUrls);
        Assert.Equal(onvif.Url1.Uri, manual.Url1);
        Assert.Equal(onvif.PortRTSP, manual.PortRTSP);
        Assert.False(manual.HasUnsavedChanges);
    }

    /// <summary>
    /// The page of several channels: the detector and audio ports typed there reach each channel
    /// and are saved on the server.
    /// </summary>
    [Fact]
    public async Task Ports_set_on_several_channels_are_saved_on_each()
    {
        using var standIn = new StandIn();
        var channels = (await RecordingModeTests.ConnectAsync(standIn)).Take(2).ToArray();
        var descriptor = new ManyChannelsCommonSettingsDescriptor(channels);
        using var connectionPoint = descriptor.CreateOnvifConnectionSettings();
        using var manual = descriptor.CreateManualSettings(new CameraModelDescriptionsService(), connectionPoint, new Reporter());

        manual.PortForDetector = 8091;
        manual.PortForAudio = 8092;
        await manual.SaveAsync(null, StandIn.Timeout);

        Assert.Equal(8091, manual.PortForDetector);
        Assert.Equal(8092, manual.PortForAudio);
        await StandIn.WaitFor(() => new[] { 0, 1 }.All(i => standIn.Server.Data.Get($"video.input.[{i}].port2") == "8091"));
    }

    private sealed class Reporter : IChannelManualSettingsReporter
    {
        public void OnGetOnvifPtzSettingsError(Exception ex) => throw ex;

        public void OnConfigCameraForBidirectionalAudioError(Exception ex) => throw ex;

        public void Trace(string message)
        {
        }
    }
}
