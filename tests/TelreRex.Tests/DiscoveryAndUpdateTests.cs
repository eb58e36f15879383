using System.Net;
using TelreRex.Discovery;
using Xunit;

namespace TelreRex.Tests;

public class DiscoveryAndUpdateTests
{
    [Fact]
    public async Task Finds_the_server_that_answers_the_broadcast()
    {
        using var standIn = new StandIn();
        Environment.SetEnvironmentVariable("TELREREX_DISCOVERY_ENDPOINT", $"127.0.0.1:{standIn.Server.DiscoveryPort}");
        try
        {
            using var discovery = new TelreRexServerDiscovery();
            var found = new List<DiscoveredServer>();
            await foreach (var server in discovery.DiscoverAsync(TimeSpan.FromSeconds(2), 1, CancellationToken.None))
                found.Add(server);

            var discovered = Assert.Single(found);
            Assert.Equal("1234567890", discovered.INN);
            Assert.Equal(standIn.Server.Port, discovered.Port);
            Assert.Equal("Stand-in server", discovered.Title);
        }
        finally
        {
            Environment.SetEnvironmentVariable("TELREREX_DISCOVERY_ENDPOINT", null);
        }
    }

    [Fact]
    public async Task Discovery_with_the_default_settings_runs_without_a_callback()
    {
        using var standIn = new StandIn();
        Environment.SetEnvironmentVariable("TELREREX_DISCOVERY_ENDPOINT", $"127.0.0.1:{standIn.Server.DiscoveryPort}");
        try
        {
            using var discovery = new TelreRexServerDiscovery();
            using var stop = new CancellationTokenSource(TimeSpan.FromSeconds(2));
            await discovery.DiscoverAsync(stop.Token);
        }
        finally
        {
            Environment.SetEnvironmentVariable("TELREREX_DISCOVERY_ENDPOINT", null);
        }
    }

    [Fact]
    public async Task Uploads_a_licence_and_reboots_over_the_update_connection()
    {
        using var standIn = new StandIn();
        var connection = new UpdateConnection("127.0.0.1", (ushort)standIn.Server.Port, new NetworkCredential("root", "root"));
        await connection.ConnectAsync(StandIn.Timeout);
        Assert.Equal("SN-0001", connection.Sticker);
        Assert.Equal(new Version(5, 2, 0, 0), connection.Version);
        Assert.Equal("Stand-in server", connection.Name);

        await connection.UploadLicense("licence text", StandIn.Timeout);
        Assert.Equal("licence text", standIn.Server.Licence);

        await Assert.ThrowsAsync<FirmwareUpdateException>(() => connection.UploadLicense("", StandIn.Timeout));

        connection.RebootServer();
        await StandIn.WaitFor(() => !connection.IsConnected);
        Assert.Equal(1, standIn.Server.RebootCount);
    }

    [Fact]
    public async Task An_empty_version_reads_as_zero_over_the_update_connection()
    {
        using var standIn = new StandIn();
        standIn.Server.Data.Set("server.video.version", "\"\"");
        var connection = new UpdateConnection("127.0.0.1", (ushort)standIn.Server.Port, new NetworkCredential("root", "root"));
        await connection.ConnectAsync(StandIn.Timeout);
        Assert.Equal(new Version(0, 0), connection.Version);
        connection.Close();
    }
}
