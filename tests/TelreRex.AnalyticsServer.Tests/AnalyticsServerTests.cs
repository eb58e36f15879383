using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.ServerPlugins.Tests;
using Xunit;

namespace TelreRex.AnalyticsServer.Tests;

public class AnalyticsServerTests
{
    [Fact]
    public async Task The_plugin_connects_with_a_classic_login_and_tells_the_servers_name()
    {
        await using var standIn = new global::AnalyticsServer.Server("admin", "secret");
        Uri address = await standIn.StartAsync();

        IServerFactory factory = new AnalyticsServerPlugin().CreateFactory(new Services());
        var server = await factory.TryCreateServerAsync(Marker.ForServer(factory.Scheme, address.Host, address.Port), new ServerReporter(), CancellationToken.None);
        var report = await server.ConnectAsync(new ServerConnectionInfo("admin", "secret", ConnectionReportFactory.Instance), CancellationToken.None);

        Assert.Equal(ConnectionReportFactory.Instance.CreateSuccess().GetType(), report.GetType());
        Assert.Equal((ServerState.ChannelsLoaded, standIn.Name), (server.ServerState, server.Name));
        server.Disconnect();
    }

    private sealed class Services : IServiceProvider
    {
        public object? GetService(Type serviceType) => null;
    }
}
