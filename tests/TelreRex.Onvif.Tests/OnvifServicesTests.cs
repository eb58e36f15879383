using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;
using Onvif;
using Onvif.Services;
using Xunit;

namespace TelreRex.Onvif.Tests;

/// <summary>
/// The ONVIF services as OnvifCameraConfigurator and the PTZ session call them, against the stand-in camera.
/// </summary>
public class OnvifServicesTests : IClassFixture<CameraFixture>
{
    readonly CameraFixture _fixture;

    public OnvifServicesTests(CameraFixture fixture) => _fixture = fixture;

    [Fact]
    public async Task ReadsTheClockWithoutCredentialsAndRefusesAWrongPassword()
    {
        var device = Proxy<Device>.Create(new Uri($"http://127.0.0.1:{_fixture.Camera.HttpPort}"), new NetworkCredential("admin", "wrong"),
            "/onvif/device_service", () => throw new InvalidOperationException("no clock needed"), CancellationToken.None,
            (request, token) => Send(request), null, d => d.GetSystemDateAndTimeAsync(null));

        var time = await device.GetSystemDateAndTimeAsync(new GetSystemDateAndTimeRequest());
        Assert.Equal(System.DateTime.UtcNow.Year, time.SystemDateAndTime.UTCDateTime.Date.Year);

        await Assert.ThrowsAsync<OnvifAuthorizeException>(() =>
            _fixture.Session<Device>("/onvif/device_service", "wrong").GetNetworkInterfacesAsync(new GetNetworkInterfacesRequest()));
    }

    async Task<string> Send(string request)
    {
        using var client = new TcpClient("127.0.0.1", _fixture.Camera.HttpPort);
        client.GetStream().Write(Encoding.UTF8.GetBytes(request));
        return await new StreamReader(client.GetStream()).ReadToEndAsync();
    }

    [Fact]
    public async Task ChangesTheNetworkAddressAndProtocolsAndReboots()
    {
        var device = _fixture.Session<Device>("/onvif/device_service");
        var capabilities = (await device.GetCapabilitiesAsync(new GetCapabilitiesRequest())).Capabilities;
        Assert.EndsWith("/onvif/media_service", capabilities.Media.XAddr);
        Assert.True(capabilities.Events.WSPullPointSupport);

        var set = await device.SetNetworkInterfacesAsync(new SetNetworkInterfacesRequest("eth0", new NetworkInterfaceSetConfiguration
        {
            IPv4 = new IPv4NetworkInterfaceSetConfiguration
            {
                DHCP = false, DHCPSpecified = true, Enabled = true, EnabledSpecified = true,
                Manual = [new PrefixedIPv4Address { Address = "127.0.0.2", PrefixLength = 24 }]
            }
        }));
        var nic = (await device.GetNetworkInterfacesAsync(new GetNetworkInterfacesRequest())).NetworkInterfaces.Single();
        Assert.True(set.RebootNeeded);
        Assert.Equal(("eth0", "127.0.0.2", 24), (nic.token, nic.IPv4.Config.Manual[0].Address, nic.IPv4.Config.Manual[0].PrefixLength));

        var protocols = (await device.GetNetworkProtocolsAsync(new GetNetworkProtocolsRequest())).NetworkProtocols;
        var rtsp = protocols.Single(p => p.Name == NetworkProtocolType.RTSP);
        rtsp.Port = [8554];
        await device.SetNetworkProtocolsAsync(new SetNetworkProtocolsRequest([rtsp]));
        protocols = (await device.GetNetworkProtocolsAsync(new GetNetworkProtocolsRequest())).NetworkProtocols;
        Assert.Equal([8554], protocols.Single(p => p.Name == NetworkProtocolType.RTSP).Port);

        int reboots = _fixture.Camera.Reboots;
        Assert.NotEmpty((await device.SystemRebootAsync(new SystemRebootRequest())).Message);
        Assert.Equal(reboots + 1, _fixture.Camera.Reboots);
    }

    [Fact]
    public async Task WritesAnEncoderConfigurationAndKeepsWhatItDoesNotChange()
    {
        var media = _fixture.Session<Media>("/onvif/media_service");
        var profiles = (await media.GetProfilesAsync(new GetProfilesRequest())).Profiles;
        Assert.Equal(VideoEncoding.H264, profiles[0].VideoEncoderConfiguration.Encoding);
        var uri = await media.GetStreamUriAsync(new GetStreamUriRequest
        {
            ProfileToken = profiles[0].token,
            StreamSetup = new StreamSetup { Stream = StreamType.RTPUnicast, Transport = new Transport { Protocol = TransportProtocol.RTSP } }
        });
        Assert.StartsWith("rtsp://127.0.0.1:554/Profile_1", uri.MediaUri.Uri);

        var config = (await media.GetVideoEncoderConfigurationsAsync(new GetVideoEncoderConfigurationsRequest())).Configurations[0];
        var options = (await media.GetVideoEncoderConfigurationOptionsAsync(new GetVideoEncoderConfigurationOptionsRequest { ConfigurationToken = config.token })).Options;
        Assert.Equal(8192, options.Extension.H264.BitrateRange.Max);
        config.Resolution = options.H264.ResolutionsAvailable[1];
        config.RateControl.BitrateLimit = 2048;
        await media.SetVideoEncoderConfigurationAsync(new SetVideoEncoderConfigurationRequest(config, true));

        var read = (await media.GetVideoEncoderConfigurationsAsync(new GetVideoEncoderConfigurationsRequest())).Configurations[0];
        Assert.Equal((1280, 720, 2048, 25), (read.Resolution.Width, read.Resolution.Height, read.RateControl.BitrateLimit, read.H264.GovLength));
        Assert.Equal("IPv4", read.Multicast.Any.Single(e => e.LocalName == "Address").FirstChild!.InnerText);
    }

    [Fact]
    public async Task StoresGoesToAndRemovesPresetsAndRunsATour()
    {
        var ptz = _fixture.Session<global::Onvif.Services.PTZ>("/onvif/ptz_service");
        var node = (await ptz.GetNodesAsync(new GetNodesRequest())).PTZNode.Single();
        Assert.True(node.FixedHomePositionSpecified && node.FixedHomePosition);
        Assert.Equal(1, node.SupportedPTZSpaces.ContinuousPanTiltVelocitySpace[0].XRange.Max);

        var token = (await ptz.SetPresetAsync(new SetPresetRequest("Profile_1", "Door", null))).PresetToken;
        Assert.Contains((await ptz.GetPresetsAsync(new GetPresetsRequest1("Profile_1"))).Preset, p => p.token == token && p.Name == "Door");
        await ptz.GotoPresetAsync(new GotoPresetRequest("Profile_1", token, null));
        await ptz.RemovePresetAsync(new RemovePresetRequest("Profile_1", token));
        Assert.DoesNotContain((await ptz.GetPresetsAsync(new GetPresetsRequest1("Profile_1"))).Preset, p => p.token == token);
        await Assert.ThrowsAsync<OnvifCameraNotSupportedException>(() => ptz.GotoPresetAsync(new GotoPresetRequest("Profile_1", token, null)));

        var tourToken = (await ptz.CreatePresetTourAsync(new CreatePresetTourRequest("Profile_1"))).PresetTourToken;
        var tour = (await ptz.GetPresetTourAsync(new GetPresetTourRequest("Profile_1", tourToken))).PresetTour;
        var edited = tour.Clone();
        Assert.Equal(tour, edited);
        edited.TourSpot = [new PTZPresetTourSpot
        {
            PresetDetail = new PTZPresetTourPresetDetail { Item = "Preset_1", ItemElementName = ItemChoiceType.PresetToken },
            StayTime = "PT10S"
        }];
        Assert.NotEqual(tour, edited);
        await ptz.ModifyPresetTourAsync(new ModifyPresetTourRequest("Profile_1", edited));
        await ptz.OperatePresetTourAsync(new OperatePresetTourRequest("Profile_1", tourToken, PTZPresetTourOperation.Start));

        var running = (await ptz.GetPresetTourAsync(new GetPresetTourRequest("Profile_1", tourToken))).PresetTour;
        Assert.Equal(PTZPresetTourState.Touring, running.Status.State);
        Assert.Equal("Preset_1", running.TourSpot.Single().PresetDetail.Item);
        Assert.Equal("PT1S", (await ptz.GetPresetTourOptionsAsync(new GetPresetTourOptionsRequest("Profile_1", tourToken))).Options.TourSpot.StayTime.Min);
    }

    [Fact]
    public async Task WritesImagingSettingsAndAnswersUnknownOperationsAsUnsupported()
    {
        var imaging = _fixture.Session<ImagingPort>("/onvif/imaging_service");
        var settings = (await imaging.GetImagingSettingsAsync(new GetImagingSettingsRequest("VideoSource_1"))).ImagingSettings;
        var options = (await imaging.GetOptionsAsync(new GetOptionsRequest("VideoSource_1"))).ImagingOptions;
        Assert.Equal(3, options.IrCutFilterModes.Length);
        settings.Brightness = 80;
        settings.IrCutFilter = IrCutFilterMode.OFF;
        await imaging.SetImagingSettingsAsync(new SetImagingSettingsRequest("VideoSource_1", settings, true));
        var read = (await imaging.GetImagingSettingsAsync(new GetImagingSettingsRequest("VideoSource_1"))).ImagingSettings;
        Assert.Equal((80f, IrCutFilterMode.OFF, 50f), (read.Brightness, read.IrCutFilter, read.Contrast));

        await Assert.ThrowsAsync<OnvifCameraNotSupportedException>(() =>
            _fixture.Session<DeviceIOPort>("/onvif/deviceio_service").GetDigitalInputsAsync(new GetDigitalInputsRequest()));
    }

    [Fact]
    public async Task FindsTheCameraByAProbeOnLoopback()
    {
        var messageId = Guid.NewGuid();
        XNamespace s = "http://www.w3.org/2003/05/soap-envelope", a = "http://schemas.xmlsoap.org/ws/2004/08/addressing", d = "http://schemas.xmlsoap.org/ws/2005/04/discovery";
        var probe = new XElement(s + "Envelope", new XElement(s + "Header", new XElement(a + "MessageID", $"urn:uuid:{messageId}")),
            new XElement(s + "Body", new XElement(d + "Probe", new XElement(d + "Types", "dp0:NetworkVideoTransmitter"))));
        using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        await udp.SendAsync(Encoding.UTF8.GetBytes(probe.ToString()), new IPEndPoint(IPAddress.Loopback, _fixture.Camera.DiscoveryPort));
        var answer = Encoding.UTF8.GetString((await udp.ReceiveAsync().WaitAsync(TimeSpan.FromSeconds(5))).Buffer);

        var match = SoapSerializator.DeserializeOnvifDataResponse<ProbeResponse>(answer).ProbeMatch.Single();
        Assert.Equal(messageId.ToString(), SoapSerializator.ExtractRelatesTo(answer));
        Assert.Contains("NetworkVideoTransmitter", match.Types);
        Assert.Equal($"http://127.0.0.1:{_fixture.Camera.HttpPort}/onvif/device_service", match.XAddrs);
        Assert.Contains("onvif://www.onvif.org/name/StandInCamera", match.Scopes.Text.SelectMany(t => t.Split(' ')));
    }
}
