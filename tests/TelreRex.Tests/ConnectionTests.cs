using System.Net;
using TelreRex.Networking;
using Xunit;

namespace TelreRex.Tests;

public class ConnectionTests
{
    [Fact]
    public async Task Connects_says_hello_and_logs_in_with_the_digest()
    {
        using var standIn = new StandIn();
        var server = await standIn.ConnectAsync();

        Assert.True(server.IsConnected);
        Assert.Equal(new Enterprise.Domain.Shared.Security.AccessLevel(101), server.AccessLevel);
        Assert.Equal("Stand-in server", server.Settings.Caption);
        Assert.Equal(2, server.Channels.Count);
        Assert.Equal("Yard", server.Channels[1].Name);
        server.Close();
    }

    [Fact]
    public async Task Old_servers_take_the_password_in_plain_text()
    {
        using var standIn = new StandIn(protocolVersion: 0);
        var server = await standIn.ConnectAsync("guest", "guest");

        Assert.True(server.IsConnected);
        Assert.Equal(new Enterprise.Domain.Shared.Security.AccessLevel(50), server.AccessLevel);
        server.Close();
    }

    [Theory]
    [InlineData(1)]
    [InlineData(0)]
    public async Task A_wrong_password_is_refused(int protocolVersion)
    {
        using var standIn = new StandIn(protocolVersion);

        await Assert.ThrowsAsync<UnauthorizedAccessException>(() => standIn.ConnectAsync("root", "wrong"));
    }

    [Fact]
    public async Task A_dropped_connection_disconnects_the_client()
    {
        using var standIn = new StandIn();
        var server = await standIn.ConnectAsync();
        var disconnected = new TaskCompletionSource<DisconnectedEventArgs>();
        server.Disconnected += (_, args) => disconnected.TrySetResult(args);

        standIn.Server.DropConnections();

        var args = await disconnected.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(CloseReason.ServerClosing, args.Reason);
        Assert.False(server.IsConnected);
    }

    [Fact]
    public async Task A_body_over_4_MiB_is_refused_as_a_protocol_error()
    {
        using var standIn = new StandIn();
        var server = await standIn.ConnectAsync();
        var disconnected = new TaskCompletionSource<DisconnectedEventArgs>();
        server.Disconnected += (_, args) => disconnected.TrySetResult(args);

        standIn.Server.SendRawHeader(1, 4 * 1024 * 1024 + 1);

        var args = await disconnected.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.IsType<NetworkProtocolException>(args.Exception);
    }
}
