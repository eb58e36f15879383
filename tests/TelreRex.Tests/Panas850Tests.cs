using System.Text;
using TelreRex.PTZ;
using Xunit;

namespace TelreRex.Tests;

public class Panas850Tests
{
    [Fact]
    public void A_tilt_reply_after_the_first_full_reading_updates_the_tilt()
    {
        var analyzer = new Panas850.ResponseAnalyzer();

        Assert.True(analyzer.GetCoords(Encoding.ASCII.GetBytes("GC7:2023A12GC7:2023B34GC7:2023C04GC7:2023D50"), out var pan, out var tilt));
        Assert.Equal((123.4, 45.0), (pan, tilt));
        Assert.True(analyzer.GetCoords(Encoding.ASCII.GetBytes("GC7:2023C01GC7:2023D00"), out pan, out tilt));
        Assert.Equal((123.4, 10.0), (pan, tilt));
    }
}
