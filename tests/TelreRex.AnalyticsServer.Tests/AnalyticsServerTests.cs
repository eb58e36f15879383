using TelreRex.Client.Models;
using TelreRex.Client.SDK;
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
        var server = await factory.TryCreateServerAsync(Marker.ForServer(factory.Scheme, address.Host, address.Port), new Reporter(), CancellationToken.None);
        var report = await server.ConnectAsync(new ServerConnectionInfo("admin", "secret", ConnectionReportFactory.Instance), CancellationToken.None);

        Assert.Equal(ConnectionReportFactory.Instance.CreateSuccess().GetType(), report.GetType());
        Assert.Equal((ServerState.ChannelsLoaded, standIn.Name), (server.ServerState, server.Name));
        server.Disconnect();
    }

    private sealed class Services : IServiceProvider
    {
        public object? GetService(Type serviceType) => null;
    }

    private sealed class Reporter : IServerReporter
    {
        public IErrorDescriptor? LastError => null;
        public void OnSecondaryNetworkAdapterError(IServer sender, Exception ex) { }
        public void OnSettingsChanged(IServer server) { }
        public void OnConnectionLost(IServer server, Exception exception) { }
        public void RestrictedByEnterprise(Marker marker) { }
        public void InvalidMarker(Marker marker) { }
        public void UnknownServerType(Marker marker) { }
        public void EnterpriseError(IServer sender, Exception exception) { }
        public void UnknownError(Marker marker, Exception exception) => throw exception;
    }
}
