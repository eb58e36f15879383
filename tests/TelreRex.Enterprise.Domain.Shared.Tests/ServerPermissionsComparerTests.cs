using TelreRex.Enterprise.Domain.Shared.Security;
using Xunit;

namespace TelreRex.Enterprise.Domain.Shared.Tests;

public class ServerPermissionsComparerTests
{
    private static readonly Permissions All = new(true, true, true, true);

    private static ServerPermissions WithChannels(int count, uint txLimit = 0) =>
        new(All, All, Enumerable.Repeat(new ChannelPermissions(true, true, true, true, All), count).ToList(), default, txLimit);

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

    [Fact]
    public void ALimitLiftedToZeroIsAnUpgradeAsZeroIsNoLimit()
    {
        var limited = WithChannels(1, 100);
        var unlimited = WithChannels(1);

        Assert.True(limited.DetectUpgrade(unlimited));
        Assert.False(limited.DetectDowngrade(unlimited));
        Assert.True(unlimited.DetectDowngrade(limited));
        Assert.True(WithChannels(1, 50).DetectUpgrade(limited));
    }
}
