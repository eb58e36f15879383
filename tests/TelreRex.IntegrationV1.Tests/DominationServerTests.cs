using System.Drawing;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.ServerPlugins.Tests;
using VideoServer;
using Xunit;

namespace TelreRex.IntegrationV1.Tests;

public sealed class DominationServerTests : IDisposable
{
    private readonly VideoServerStandIn _standIn = new(Path.Combine(AppContext.BaseDirectory, "server.txt"));

    public DominationServerTests() => _standIn.Start();

    public void Dispose() => _standIn.Dispose();

    private static CancellationToken Timeout => new CancellationTokenSource(TimeSpan.FromSeconds(10)).Token;

    private async Task<IServer> ConnectAsync()
    {
        IServerFactory factory = new DominationServerPlugin().CreateFactory(new Services());
        var server = await factory.TryCreateServerAsync(Marker.ForServer(factory.Scheme, "127.0.0.1", _standIn.Port), new ServerReporter(), Timeout);
        var report = await server!.ConnectAsync(new ServerConnectionInfo("root", "root", ConnectionReportFactory.Instance), Timeout);
        Assert.Equal(ConnectionReportFactory.Instance.CreateSuccess().GetType(), report.GetType());
        return server;
    }

    [Fact]
    public async Task The_plugin_connects_with_a_classic_login_and_loads_the_channels()
    {
        var server = await ConnectAsync();

        Assert.Equal(ServerState.Connected, server.ServerState);
        Assert.Equal(new[] { "Entrance", "Yard" }, server.Channels.Select(c => c.Name));
        server.Disconnect();
    }

    [Fact]
    public async Task A_channel_icon_set_in_a_cell_is_stored_on_the_server_and_comes_back_as_a_change()
    {
        var server = await ConnectAsync();
        using var manager = server.Channels[1].CreateChannelAppearanceManager(_ => { });
        var changed = new TaskCompletionSource<ChannelAppearance>();
        manager.AppearanceChanged += (_, appearance) => changed.TrySetResult(appearance);

        manager.SetAppearance(new ChannelAppearance(Color.FromArgb(255, 10, 20, 30), 3));

        var stored = await changed.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal((Color.FromArgb(255, 10, 20, 30).ToArgb(), 3), (stored.Color.ToArgb(), ChannelIconFactory.GetIndex(stored.Icon)));
        server.Disconnect();
    }

    private sealed class Services : IServiceProvider, ICurrentUser
    {
        public string LoginName => "root";
        public string Password => "root";
        public TelreRex.Enterprise.Domain.Shared.UserId? UserId => null;
        public object? GetService(Type serviceType) => serviceType == typeof(ICurrentUser) ? this : null;
    }
}
