using ConfigGUI.Model.Data;
using ConfigGUI.ViewModel.EditChannelModules;
using Xunit;

namespace ConfigGUI.Tests;

/// <summary>
/// A channel's video source: EditChannelSourceViewHost's choice of the source string, and
/// the scheme (so the editor) that the source opens with.
/// </summary>
public class ChannelSourceTests
{
    [Fact]
    public void OpeningKeepsTheSourceAndASchemeChangeWritesOneThatOpensThatSchemesEditor()
    {
        // Opening keeps the saved source; a user's change of scheme writes that scheme's default.
        Assert.Equal("rtsp://cam", EditChannelSourceViewHost.ResolveSource("rtsp://cam", SourceSchemeType.Realtime, true));
        var reset = EditChannelSourceViewHost.ResolveSource("rtsp://cam", SourceSchemeType.Archive, false);
        Assert.Equal(SourceSchemeType.Archive, new AnalyticsChannel { Source = reset }.GetSourceSchemeType());
        // The external camera's editor writes onvif sources, which open its editor again.
        Assert.Equal(SourceSchemeType.External, new AnalyticsChannel { Source = "onvif://admin:1@10.0.0.5:80" }.GetSourceSchemeType());
    }
}
