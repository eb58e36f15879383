using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.Tests;
using Xunit;

namespace TelreRex.Configurator.ViewModels.Tests;

/// <summary>
/// Several servers selected in the tree: their configurator's common page writes one NTP server to
/// all of them.
/// </summary>
public class ManyServersTests
{
    [Fact]
    public async Task Several_servers_selected_get_one_NTP_server()
    {
        using var first = new StandIn();
        using var second = new StandIn();
        var servers = new[] { await ConnectAsync(first), await ConnectAsync(second) };
        var configurator = new ManyServersConfiguratorViewModel(new ModelsList(servers));
        await configurator.InitializeViewModelAsync();
        Assert.Empty(configurator.DisconnectedServers);
        var descriptor = configurator.Settings.OfType<ManyServersCommonSettingsDescriptor>().Single();

        using var settings = descriptor.Create();
        settings.NtpServerAddress = "127.0.0.9";
        await settings.SaveAsync(null, StandIn.Timeout);

        foreach (var standIn in new[] { first, second })
            await StandIn.WaitFor(() => standIn.Server.Data.Get("server.ntp.ntpserverip") == "\"127.0.0.9\"");
    }

    private static async Task<IVideoServer> ConnectAsync(StandIn standIn)
    {
        var server = new SDK.Models.Servers.VideoServer(new ServerHostInfo("127.0.0.1", (uint)standIn.Server.Port)) { Credentials = new SDK.Models.Credential("root", "root") };
        await server.ConnectAsync(StandIn.Timeout);
        return server;
    }
}
