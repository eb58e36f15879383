using System.Drawing;
using Onvif;
using Onvif.Services;
using TelreRex.Settings.Onvif;
using Xunit;
using VideoEncoding = TelreRex.Settings.Onvif.VideoEncoding;

namespace TelreRex.Onvif.Tests;

/// <summary>
/// A channel's camera configured through the video server, as OnvifCameraConfigurator does it.
/// </summary>
public class ConfiguratorTests
{
    static CancellationToken Timeout => OnvifRig.Timeout;

    [Fact]
    public async Task Changes_the_network_address_and_protocols_and_reboots()
    {
        using var rig = await OnvifRig.StartAsync();
        using var configurator = rig.Configurator();
        var config = await configurator.GetNetworkConfigAsync(Timeout);
        Assert.Equal(("eth0", true, false), (config.Token, config.IsIPv4Enabled, config.IsDHCPEnabled));
        Assert.Equal(new PrefixedIPAddress("127.0.0.1", 8), config.ManualAddresses.Single());

        var protocols = config.Protocols.Select(p => p.Clone()).ToArray();
        protocols.Single(p => p.Name == "RTSP").Ports = [8554];
        await configurator.SetManualNetworkAddressAsync(config.Token, true, new PrefixedIPAddress("127.0.0.2", 24), protocols, config, Timeout);
        // The camera asks for a reboot after an address change.
        Assert.Equal(1, rig.Camera.Reboots);

        var read = await configurator.GetNetworkConfigAsync(Timeout);
        Assert.Equal(new PrefixedIPAddress("127.0.0.2", 24), read.ManualAddresses.Single());
        Assert.Equal([8554], read.Protocols.Single(p => p.Name == "RTSP").Ports);

        Assert.NotEmpty(await configurator.SystemRebootAsync(Timeout));
        Assert.Equal(2, rig.Camera.Reboots);
    }

    [Fact]
    public async Task Writes_an_encoder_configuration_and_keeps_what_it_does_not_change()
    {
        using var rig = await OnvifRig.StartAsync();
        using var configurator = rig.Configurator();
        var encoders = await configurator.GetVideoEncoderConfigurations(Timeout);
        Assert.Equal([VideoEncoding.H264, VideoEncoding.JPEG], encoders.Select(e => e.Encoding));
        var h264 = encoders[0].H264VideoEncoderConfiguration;
        Assert.Equal(8192, h264.BitrateLimitRange!.Max);

        h264.Resolution = h264.ResolutionsAvailable[1];
        h264.BitrateLimit = 2048;
        var written = await configurator.SetVideoEncoderConfiguration(encoders[0], Timeout);

        var read = written[0].H264VideoEncoderConfiguration;
        Assert.Equal((new Size(1280, 720), 2048, 25), (read.Resolution, read.BitrateLimit, read.GovLength));
        Assert.Equal(encoders[1], written[1]);
    }

    [Fact]
    public async Task Stores_goes_to_and_removes_presets_and_runs_a_tour()
    {
        using var rig = await OnvifRig.StartAsync();
        using var configurator = rig.Configurator();
        var ptz = await configurator.GetPtzSettingsAsync(Timeout);
        Assert.Equal((true, true, 16, "Profile_1"), (ptz.IsPTZ, ptz.IsHomePositionFixed, ptz.MaximumNumberOfPresets, ptz.OnvifProfileToken));

        var token = await configurator.SaveCurrentDevicePositionAsPresetAsync("Door", null, Timeout);
        var preset = (await configurator.GetPresetsAsync(Timeout)).Single(p => p.token == token);
        Assert.Equal("Door", preset.Name);
        await configurator.GoToPresetsAsync(preset, Timeout);
        await configurator.RemovePresetsAsync(preset, Timeout);
        Assert.DoesNotContain(await configurator.GetPresetsAsync(Timeout), p => p.token == token);
        await Assert.ThrowsAsync<OnvifCameraNotSupportedException>(() => configurator.GoToPresetsAsync(preset, Timeout));

        var tour = await configurator.CreateNewPresetTourSettingsAsync(Timeout);
        Assert.Equal("PT1S", tour.Options.TourSpot.StayTime.Min);
        var edited = tour.Clone();
        edited.Tour.TourSpot = [new PTZPresetTourSpot
        {
            PresetDetail = new PTZPresetTourPresetDetail { Item = "Preset_1", ItemElementName = ItemChoiceType.PresetToken },
            StayTime = "PT10S"
        }];
        Assert.NotEqual(tour, edited);
        Assert.Equal(edited, await configurator.ModifyPresetTourSettingsAsync(edited, Timeout));
        await configurator.StartPresetTourAsync(edited, Timeout);

        var running = (await configurator.GetPresetToursAsync(Timeout)).Single(t => t.Token == tour.Token);
        Assert.Equal(PTZPresetTourState.Touring, running.Tour.Status.State);
        Assert.Equal("Preset_1", running.Tour.TourSpot.Single().PresetDetail.Item);
    }

    [Fact]
    public async Task Writes_imaging_settings_and_answers_a_service_the_camera_lacks_as_unsupported()
    {
        using var rig = await OnvifRig.StartAsync();
        using var configurator = rig.Configurator();
        var imaging = await configurator.GetImagingSettingsAsync(Timeout);
        Assert.Equal(("VideoSource_1", 3), (imaging.Token, imaging.Options.IrCutFilterModes.Length));

        imaging.Settings.Brightness = 80;
        imaging.Settings.IrCutFilter = IrCutFilterMode.OFF;
        var read = await configurator.SetImagingSettingsAsync(imaging, Timeout);
        Assert.Equal((80f, IrCutFilterMode.OFF, 50f), (read.Settings.Brightness, read.Settings.IrCutFilter, read.Settings.Contrast));

        await Assert.ThrowsAsync<OnvifCameraNotSupportedException>(() => configurator.GetDigitalInputsConfigAsync(Timeout));
    }

    [Fact]
    public async Task A_wrong_camera_password_is_refused()
    {
        using var rig = await OnvifRig.StartAsync(cameraPassword: "wrong");
        using var configurator = rig.Configurator();

        await Assert.ThrowsAsync<OnvifAuthorizeException>(() => configurator.GetNetworkConfigAsync(Timeout));
    }
}
