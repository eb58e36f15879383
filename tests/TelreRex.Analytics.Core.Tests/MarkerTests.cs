namespace TelreRex.Analytics.Core.Tests;

public class MarkerTests
{
    [Fact]
    public void A_channel_number_resolves_through_its_chain_of_replacements()
    {
        var markers = new ChannelMarkerService();
        Assert.True(markers.TryAddReplacement("3", "rtsp://camera/stream"));
        Assert.True(markers.TryAddReplacement("rtsp://camera/stream", "nvid://inn/7"));
        Assert.False(markers.TryAddReplacement("7", "7"));

        var marker = markers.GetMarker(3);

        Assert.Equal("nvid://inn/7", marker.AsString());
        Assert.Equal("inn", marker.GetHost());
    }

    [Fact]
    public void A_cycle_of_replacements_ends_instead_of_looping()
    {
        var markers = new ChannelMarkerService();
        markers.TryAddReplacement("a", "b");
        markers.TryAddReplacement("b", "a");

        Assert.Contains(markers.GetMarker("a").AsString(), new[] { "a", "b" });
    }

    [Fact]
    public void A_source_password_keeps_its_colons()
    {
        var source = new VideoSourceUri(new Uri("rtsp://admin:pa:ss@camera:554/4"));

        Assert.Equal(("admin", "pa:ss"), (source.Username, source.Password));
    }
}
