using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.ServerPlugins.Tests;
using Xunit;
using Sdk = TelreRex.Analytics.SDK;

namespace TelreRex.AnalyticsServer.Tests;

public class AnalyticsServerTests
{
    [Fact]
    public async Task The_plugin_connects_with_a_classic_login_and_tells_the_servers_name()
    {
        await using var standIn = new global::AnalyticsServer.Server("admin", "secret");
        Uri address = await standIn.StartAsync();

        IServerFactory factory = new AnalyticsServerPlugin().CreateFactory(new AnalyticsStandIn.Services());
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
        var server = await AnalyticsStandIn.ConnectWithChannelsAsync(standIn, "Въезд", "Выезд");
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
        var server = await AnalyticsStandIn.ConnectWithChannelsAsync(standIn, "Въезд");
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

    [Fact]
    public async Task A_car_added_with_its_country_is_found_with_that_country()
    {
        await using var standIn = new global::AnalyticsServer.Server("admin", "secret");
        var server = await AnalyticsStandIn.ConnectWithChannelsAsync(standIn, "Въезд");
        var cars = server.Analytics.CarRecognition;

        var added = await cars.AddCarAsync(new AddCarProperties(new CarNumber("123ABC02", "KZ"), null!, null!, null!, string.Empty, []), CancellationToken.None);
        var found = await cars.FindCarAsync(new FindCarRequest(new CarNumber("123ABC02", "KZ")), CancellationToken.None);

        Assert.Equal(("KZ", "KZ"), (added.CarNumber.Country, found.CarNumber.Country));
        server.Disconnect();
    }

    [Fact]
    public void A_car_alarm_names_its_plate_by_the_trace_id_that_the_car_feed_knows_it_by()
    {
        var plate = new Sdk.LicensePlateRecognizedEvent { ID = "event-1", NumberID = "trace-1", Number = "A123BC77" };
        var alarm = new Sdk.AutoAlarmEvent { ID = "alarm-1", CauseEvent = plate, AutoAlarmCondition = new("c1", "Розыск", "") };

        var converted = (CarAlarmEvent)AnalyticsTypesBuilder.CreateEvent(alarm, Marker.Empty, Marker.Empty);

        Assert.Equal("trace-1", converted.CauseEventID);
    }
}
