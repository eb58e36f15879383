using TelreRex.Client.SDK;
using Xunit;

namespace TelreRex.Enterprise.Domain.Shared.Tests;

public class MarkerTests
{
    /// <summary>
    /// As the client's show_camera command (027, ShowCameraCommand.GetMarker) reads the m: option.
    /// </summary>
    private static Marker ParseAsShowCamera(string channelUriString)
    {
        var uri = new Uri(channelUriString);
        var cameraId = Convert.ToInt32(uri.AbsolutePath.Remove(0, "/cams".Length).Trim('/'));
        return Marker.ForCamera(Marker.ForServer(uri.Scheme, uri.Host, uri.Port), cameraId);
    }

    [Fact]
    public void TheTextIpcBridgeSendsParsesBackToTheSameServerAndChannel()
    {
        // As IpcBridge's show_camera verb builds it.
        var sent = Marker.ForCamera(Marker.ForServer("telrerex", "Video-01.local", 7000), 12);

        var parsed = ParseAsShowCamera(sent.ToString());

        Assert.Equal(sent, parsed);
        Assert.True(parsed.TryGetCameraIndex(out var channel));
        Assert.Equal(12, channel);
        Assert.Equal(7000, parsed.Port);
        Assert.True(Marker.IsSameServer(parsed, Marker.ForServer("telrerex", "video-01.local", 7000)));
        Assert.False(Marker.IsSameServer(parsed, Marker.ForServer("telrerex", "video-01.local", 7001)));
        Assert.Equal(Marker.ForServer("telrerex", "video-01.local", 7000), parsed.CropToServerMarker());
        Assert.True(parsed.CropToServerMarker().IsServerMarker());
    }

    [Theory]
    [InlineData("telrerex:///cams/3")]
    [InlineData("telrerex://host:7000/cams/three")]
    [InlineData("telrerex://host:7000/cams/-1")]
    public void AMalformedMarkerTextIsRefused(string text)
    {
        Assert.ThrowsAny<Exception>(() => ParseAsShowCamera(text));
    }

    [Fact]
    public void ACameraNeedsAServer()
    {
        Assert.Throws<ArgumentException>(() => Marker.ForCamera(Marker.Empty, 1));
        Assert.Null(Marker.ForServer("nva", "host", 5000).CropToCameraMarker());
    }

    [Fact]
    public void APinMarkerNamesItsCameraAndPin()
    {
        // As the video-server plug-in (046) names the pins of a channel.
        var camera = Marker.ForCamera(Marker.ForServer("telrerex", "host", 7000), 3);

        var pin = Marker.ForCameraPin(camera, false, 1);

        Assert.Equal("telrerex://host:7000/cams/3/out/1", pin.ToString());
        Assert.True(pin.TryParseCameraPinMarker(out var channel, out var isIn, out var index));
        Assert.Equal((3, false, 1), (channel, isIn, index));
        Assert.Equal(camera, pin.CropToCameraMarker());
        Assert.Throws<ArgumentException>(() => Marker.ForCameraPin(camera.CropToServerMarker(), true, 0));
    }

    [System.Runtime.Serialization.DataContract]
    private sealed class Saved
    {
        [System.Runtime.Serialization.DataMember]
        public Marker[] Markers = [];
    }

    [Fact]
    public void MarkersKeptInSettingsReadBackEqual()
    {
        // As the client's settings storage and 049's map export write a camera's or pin's marker.
        var camera = Marker.ForCamera(Marker.ForServer("telrerex", "Video-01.local", 7000), 3);
        var saved = new Saved { Markers = [Marker.ForCameraPin(camera, false, 2), camera.CropToServerMarker(), Marker.Empty] };
        var serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(Saved));
        using var stream = new MemoryStream();

        serializer.WriteObject(stream, saved);
        stream.Position = 0;
        var read = (Saved)serializer.ReadObject(stream)!;

        Assert.Equal(saved.Markers, read.Markers);
        Assert.True(read.Markers[0].TryParseCameraPinMarker(out var channel, out var isIn, out var index));
        Assert.Equal((3, false, 2), (channel, isIn, index));
    }
}
