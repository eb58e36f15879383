using Xunit;

namespace TelreRex.Tests;

public class TelreRexServerSettingsTests
{
    [Fact]
    public async Task Reads_clock_stamps_above_the_signed_32_bit_limit()
    {
        using var standIn = new StandIn();
        standIn.Server.Data.Set("server.rtcprevstamp", "3682567433");
        standIn.Server.Data.Set("server.sysprevstamp", "3041949315");
        var server = await standIn.ConnectAsync();

        await StandIn.WaitFor(() => server.Settings.RtcPrevStamp == 3682567433u);
        Assert.Equal(3041949315u, server.Settings.SysPrevStamp);
        server.Close();
    }
}
