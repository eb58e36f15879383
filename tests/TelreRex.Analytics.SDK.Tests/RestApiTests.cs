using System;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TelreRex.Analytics.SDK.Http;
using Xunit;

namespace TelreRex.Analytics.SDK.Tests;

public class RestApiTests : ServerTests
{
    [Fact]
    public async Task ChannelsAreCreatedReadDisabledAndDeletedWithTheirDetectors()
    {
        var service = await ConnectAsync();
        var area = new Polygon { Points = new[] { new PointF(0.1f, 0.1f), new PointF(0.9f, 0.1f), new PointF(0.5f, 0.8f) } };
        var channel = new Channel("Въезд") { Uri = "rtsp://camera/1", IsEnabled = true };
        channel.Analytics.Detectors = new DetectorSettings[]
        {
            new IntrusionDetectorSettings { Areas = new[] { area }, Cross = CrossType.Both },
            new MotionDetectorSettings { AlarmLevel = 0.3f }
        };

        await service.Channels.CreateAnalyticsChannelAsync(channel, Timeout);
        var info = Assert.Single(await service.Channels.GetAnalyticsChannelsInfoAsync(Timeout));
        var stored = await service.Channels.GetAnalyticsChannelAsync(info.Index, Timeout);

        Assert.Equal(("Въезд", "rtsp://camera/1", WorkingStatus.Success), (info.Name, info.Source, info.Status.Status));
        var intrusion = Assert.IsType<IntrusionDetectorSettings>(stored!.Analytics.Detectors[0]);
        Assert.Equal(area.Points, intrusion.Areas.Single().Points);
        Assert.Equal(CrossType.Both, intrusion.Cross);
        Assert.Equal(0.3f, Assert.IsType<MotionDetectorSettings>(stored.Analytics.Detectors[1]).AlarmLevel);

        Assert.True(await service.Channels.DisableAnalyticsChannelAsync(info.Index, Timeout));
        var status = await service.Status.GetServerStatusAsync(Timeout);
        Assert.Equal(WorkingStatus.Warning, status.Channels.Single().WorkingStatusInfo.Status);
        await service.Channels.DeleteAnalyticsChannelAsync(info.Index, Timeout);
        Assert.Empty(await service.Channels.GetAnalyticsChannelsInfoAsync(Timeout));
    }

    [Fact]
    public async Task ServerStorageAccessAndRestartAreAppliedOnTheServer()
    {
        var service = await ConnectAsync();
        var info = await service.Server.GetServerInfoAsync(Timeout);
        info.Name = "Склад";
        Assert.True(await service.Server.UpdateServerInfoAsync(info, Timeout));
        var storage = new StorageSettings { Connection = new StorageConnectionSettings { Host = "db.local", Port = 5432, UserName = "analytics" } };
        Assert.True(await service.Storage.UpdateStorageSettingsAsync(storage, Timeout));
        var access = await service.Access.GetAccessSettingsAsync(Timeout);
        access.Operators["operator"] = "op-secret";
        Assert.True(await service.Access.SetAccessSettingsAsync(access, Timeout));
        await service.Commands.SendRebootServerAsync(Timeout);

        Assert.Equal((Server.ServerID, "Склад"), (info.ServerID, (await service.Server.GetServerInfoAsync(Timeout)).Name));
        Assert.Equal(16, (await service.Server.GetServerLicenseInfoAsync(Timeout)).AvailableDetectors[AnalyticsDetectorType.Intrusion]);
        var connection = (await service.Storage.GetStorageSettingsAsync(Timeout)).Connection;
        Assert.Equal(("db.local", 5432), (connection.Host, connection.Port));
        var operatorToken = await AnalyticServiceHttp.Create().JwtAuthPostAsync(Parameters(new ServerUser("operator", "op-secret")), Timeout);
        Assert.False(string.IsNullOrEmpty(operatorToken));
        Assert.Equal(1, Server.Restarts);
    }

    [Fact]
    public async Task EventsAreFoundByTimeAndReadWithTheirTypes()
    {
        var start = new DateTime(2024, 3, 1, 8, 0, 0, DateTimeKind.Utc);
        for (int i = 0; i < 4; i++)
            Server.AddEvent("events", new JObject
            {
                ["event"] = i % 2 == 0 ? "MotionDetected" : "IntrusionEntered", ["id"] = $"e{i}", ["channel"] = 0,
                ["timestamp"] = start.AddMinutes(i), ["intensity"] = 0.5, ["area"] = 1
            });
        var service = await ConnectAsync();

        var found = await service.Events.FindEventsAsync(new FindEventsRequest
        {
            StartTime = start.AddMinutes(1), EndTime = start.AddMinutes(3), OrderByDescending = true, Count = 2
        }, Timeout);
        var events = await service.Events.GetEventsAsync(new GetEventsRequest { Events = found.Events }, Timeout);

        Assert.Equal(new[] { "e3", "e2" }, found.Events);
        Assert.IsType<IntrusionEnteredEvent>(events.Events.Single(e => e.ID == "e3"));
        Assert.Equal(0.5f, Assert.IsType<MotionDetectedEvent>(events.Events.Single(e => e.ID == "e2")).Intensity);
    }

    [Fact]
    public async Task AreaApisKeepParkingsCarsPersonsAndRunMacros()
    {
        var service = await ConnectAsync();
        var enter = new ParkingEventProperties { Channel = "0", Timestamp = DateTime.UtcNow };
        var open = new OpenParkingRequest { ParkingID = "p1", Number = "A123BC77", Country = "RU", Enter = enter };
        var parking = await service.Parking.OpenParkingAsync(open, Timeout);
        await Assert.ThrowsAsync<CarAlreadyInParkingException>(() => service.Parking.OpenParkingAsync(open, Timeout));
        Assert.Equal(parking.ID, Assert.Single(await service.Parking.GetActiveParkingAsync(new GetActiveParkingRequest(), Timeout)).ID);
        var closed = await service.Parking.CloseParkingAsync(new CloseParkingRequest { ID = parking.ID, Exit = enter }, Timeout);
        Assert.IsType<ParkingExitEvent>(closed);
        Assert.Empty(await service.Parking.GetActiveParkingAsync(new GetActiveParkingRequest(), Timeout));

        var car = await service.LicensePlateRecognition.AddCarAsync(new CarAddInfo { Number = "A123BC77", Country = "RU" }, Timeout);
        Assert.Equal(car.ID, (await service.LicensePlateRecognition.FindCarByNumberAsync(new FindCarByNumberRequest { Number = "A123BC77" }, Timeout)).ID);

        var person = new PersonData { LastName = "Иванов", FirstName = "Пётр", Birthdate = new DateTime(1990, 5, 1) };
        var added = await service.FaceRecognition.AddPersonAsync(person, Timeout);
        Assert.Equal("Иванов", (await service.FaceRecognition.GetPersonAsync(added.PersonID, Timeout)).LastName);
        await Assert.ThrowsAsync<PersonAlreadyExistException>(() => service.FaceRecognition.AddPersonAsync(person, Timeout));

        await service.Channels.CreateAnalyticsChannelAsync(new Channel("Ворота"), Timeout);
        Assert.True(await service.Macros.RunMacrosAsync(0, Timeout));
        Assert.False(await service.Macros.RunMacrosAsync(5, Timeout));
        Assert.Equal(new[] { 0 }, Server.MacrosRun);
    }

    [Fact]
    public async Task QrAndWagonEventsAreFoundInTheirOwnStores()
    {
        var time = new DateTime(2024, 3, 1, 8, 0, 0, DateTimeKind.Utc);
        Server.AddEvent("qr", new JObject { ["event"] = "QrVerification", ["id"] = "q1", ["channel"] = 0, ["timestamp"] = time });
        Server.AddEvent("wagons", new JObject { ["event"] = "WagonNumberRecognized", ["id"] = "w1", ["channel"] = 0, ["timestamp"] = time });
        var service = await ConnectAsync();

        var qr = await service.QrVerification.FindQrVerificationEventsAsync(new FindQrVerificationEventsRequest { StartTime = time }, Timeout);
        var wagons = await service.WagonRecognition.FindWagonEventsAsync(new FindWagonEventsRequest { EndTime = time }, Timeout);
        var wagon = await service.WagonRecognition.GetWagonEventsAsync(new GetWagonEventsRequest { Events = wagons.Events }, Timeout);

        Assert.Equal(new[] { "q1" }, qr.Events);
        Assert.Equal("w1", Assert.Single(wagon.Events).ID);
    }

    [Fact]
    public async Task AWrongPasswordOrAMissingLoginIsNotAuthorizedAndBothOtherLoginsAre()
    {
        var service = await AnalyticServiceHttp.CreateAsync(Parameters(), Timeout);

        await Assert.ThrowsAsync<NotAuthException>(() => service.JwtAuthPostAsync(Parameters(new ServerUser(Login, "wrong")), Timeout));
        await Assert.ThrowsAsync<NotAuthException>(() => service.Channels.GetAnalyticsChannelsInfoAsync(Timeout));
        Assert.Null(service.GetBearer());
        Assert.Empty(await service.Channels.GetAnalyticsChannelsInfoAsync(Parameters(new ServerUser(Login, Password)), Timeout));
        var token = await service.JwtAuthGetAsync(Parameters(new ServerUser(Login, Password)), Timeout);
        Assert.Equal(token, service.GetBearer()!.Token);
        Assert.Empty(await service.Channels.GetAnalyticsChannelsInfoAsync(Timeout));
    }

    [Fact]
    public async Task KafkaSettingsWhoseBrokerDoesNotAnswerAreRefusedWithTheServersReason()
    {
        var service = await ConnectAsync();
        var broker = new TcpListener(IPAddress.Loopback, 0);
        broker.Start();
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        var closedPort = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        var working = new KafkaConfiguration(true, $"127.0.0.1:{((IPEndPoint)broker.LocalEndpoint).Port}", "events");

        var refused = await Assert.ThrowsAsync<KafkaSettingsErrorException>(() =>
            service.Integrations.UpdateKafkaConfigurationAsync(new KafkaConfiguration(true, $"127.0.0.1:{closedPort}", "events"), Timeout));
        Assert.Contains($"127.0.0.1:{closedPort}", refused.Message);
        Assert.Equal(working, await service.Integrations.UpdateKafkaConfigurationAsync(working, Timeout));
        Assert.Equal(working, await service.Integrations.GetKafkaConfigurationAsync(Timeout));
        broker.Stop();
    }
}
