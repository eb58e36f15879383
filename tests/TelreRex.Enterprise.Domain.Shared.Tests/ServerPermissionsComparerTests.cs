using TelreRex.Enterprise.Domain.Shared.Security;
using Xunit;

namespace TelreRex.Enterprise.Domain.Shared.Tests;

public class ServerPermissionsComparerTests
{
    private static readonly Permissions All = new(true, true, true, true);

    private static ServerPermissions WithChannels(int count) =>
        new(All, All, Enumerable.Repeat(new ChannelPermissions(true, true, true, true, All), count).ToList(), default, 0);

    [Fact]
    public void ChannelsGainedAreAnUpgradeAndChannelsLostADowngrade()
    {
        var one = WithChannels(1);
        var two = WithChannels(2);

        Assert.True(one.DetectUpgrade(two));
        Assert.False(one.DetectDowngrade(two));
        Assert.True(two.DetectDowngrade(one));
        Assert.False(two.DetectUpgrade(one));
    }
}
