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

    [Fact]
    public async Task Activating_one_channel_as_the_object_map_does_leaves_exactly_that_channel_on()
    {
        await using var standIn = new global::AnalyticsServer.Server("admin", "secret");
        var server = await ConnectWithChannelsAsync(standIn, "Въезд", "Выезд");
        var chosen = server.Channels.Max(c => c.ChannelID);
        await server.Analytics.MacrosExecutor.ActivateOneChannelAsync(chosen, CancellationToken.None);

        Assert.Equal(2, server.Channels.Count());
        Assert.All(server.Channels.Cast<AnalyticsChannel>(), c => Assert.Equal(c.ChannelID == chosen, c.IsEnabled));
        server.Disconnect();
    }

    [Fact]
    public async Task A_parking_is_found_by_the_number_typed_in_the_search_and_read_by_its_id()
    {
        await using var standIn = new global::AnalyticsServer.Server("admin", "secret");
        var server = await ConnectWithChannelsAsync(standIn, "Въезд");
        var parking = server.Analytics.Parking;
        var entered = new DateTime(2026, 3, 2, 9, 0, 0);
        foreach (var number in new[] { "A123BC77", "K456MM50" })
            await parking.AddCarAsync(new OpenParkingTicketRequest(new CarNumber(number, "RUS"), entered, "P1", server.Channels.Single()), CancellationToken.None);

        // What FindParkingViewModel sends: the typed number over the chosen period, newest first.
        var ids = await parking.FindEventsAsync(new FindParkingEventsRequest
            { Numbers = ["a123bc77"], StartTime = entered.Date, EndTime = entered.Date.AddDays(1), OrderByDescending = true }, CancellationToken.None);
        var found = await parking.GetEventsAsync(new GetParkingEventsRequest(ids.Ids), CancellationToken.None);

        Assert.Equal("A123BC77", Assert.Single(found.Appearances).Number);
        Assert.Empty((await parking.FindEventsAsync(new FindParkingEventsRequest { Numbers = ["A123BC77"], StartTime = entered.AddHours(1) }, CancellationToken.None)).Ids);
        server.Disconnect();
    }

    /// <summary>
    /// The stand-in started with enabled channels of these names, and the plug-in's server connected to it.
    /// </summary>
    private static async Task<IServer> ConnectWithChannelsAsync(global::AnalyticsServer.Server standIn, params string[] names)
    {
        Uri address = await standIn.StartAsync();
        using var http = new HttpClient { BaseAddress = address };
        http.DefaultRequestHeaders.Authorization = new("Basic", Convert.ToBase64String("admin:secret"u8.ToArray()));
        foreach (var name in names)
            (await http.PostAsync("api/channels/", new StringContent($"{{\"Name\":\"{name}\",\"IsEnabled\":true}}", System.Text.Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
        IServerFactory factory = new AnalyticsServerPlugin().CreateFactory(new Services());
        var server = await factory.TryCreateServerAsync(Marker.ForServer(factory.Scheme, address.Host, address.Port), new ServerReporter(), CancellationToken.None);
        await server.ConnectAsync(new ServerConnectionInfo("admin", "secret", ConnectionReportFactory.Instance), CancellationToken.None);
        return server;
    }

    private sealed class Services : IServiceProvider
    {
        public object? GetService(Type serviceType) => null;
    }
}
