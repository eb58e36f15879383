using TelreRex.Settings;
using Xunit;

namespace TelreRex.Tests;

public class UserIconSettingsTests
{
    [Fact]
    public async Task Setting_IsExist_true_keeps_the_icon_and_false_clears_it()
    {
        using var standIn = new StandIn();
        var server = await standIn.ConnectAsync();
        var icon = new UserIconSettings(server.Channels[0]) { IconIndex = 3 };

        icon.IsExist = true;
        Assert.Equal(3, icon.IconIndex);
        icon.IsExist = false;
        Assert.Equal(-1, icon.IconIndex);
        server.Close();
    }
}
