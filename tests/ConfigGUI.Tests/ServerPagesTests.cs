using System.Net;
using System.Net.Sockets;
using AnalyticsServer;
using ConfigGUI.Model;
using ConfigGUI.ViewModel;
using ConfigGUI.ViewModel.Base;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using Xunit;
using MigrationDataInfo = ConfigGUI.Model.MigrationDataInfo;
using MigrationStatus = ConfigGUI.Model.MigrationStatus;
using ServerModel = ConfigGUI.Model.Data;

namespace ConfigGUI.Tests;

/// <summary>
/// The server list's connect, the channel list and the server's pages, through 012's model and
/// HTTP classes and the calls its view models make (which need WPF, not running here), against the
/// stand-in as a hand start serves it (admin/admin).
/// </summary>
public class ServerPagesTests
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    /// <summary>
    /// ManageServersViewModel.ConnectAsync: log in and read what the pages show into the server.
    /// </summary>
    private static async Task<(AnalyticServiceHttp, ServerModel.AnalyticsServer)> ConnectAsync(Uri uri)
    {
        var server = new ServerModel.AnalyticsServer { Data = new ServerModel.ServerData { Host = uri.Host, Port = (uint)uri.Port, Login = "admin", Password = "admin" } };
        var parameters = new RequestParameters { ServerAddress = uri, Timeout = Timeout, User = new ServerUser("admin", "admin") };
        var http = await AnalyticServiceHttp.CreateAsync(parameters, CancellationToken.None);
        var info = await http.Server.GetServerInfoAsync(CancellationToken.None);
        await http.JwtAuthPostAsync(parameters, CancellationToken.None);
        http.RequestParameters.User = AnonymousUser.User;
        server.UpdateServerData(info);
        server.CreateChannelsData(await http.Channels.GetAnalyticsChannelsInfoAsync(CancellationToken.None), info.IsArm);
        server.UpdateLicenseInfo(await http.Server.GetServerLicenseInfoAsync(CancellationToken.None));
        server.UpdateGroups(await http.Access.GetAccessSettingsAsync(CancellationToken.None));
        server.UpdateStorageConfiguration(await http.Storage.GetStorageSettingsAsync(CancellationToken.None));
        server.UpdateParsecConfiguration(await http.Integrations.GetParsecSettingsAsync(CancellationToken.None));
        server.UpdateKafkaConfiguration(await http.Integrations.GetKafkaConfigurationAsync(CancellationToken.None));
        server.UpdateLicenseServer(await http.Integrations.GetLicenseServerConfigurationAsync(CancellationToken.None));
        server.UpdateServiceMigrations((await http.ServiceMigrations.GetMigrationsAsync(http.RequestParameters, CancellationToken.None)).Select(m => m.Convert()!).ToList());
        return (http, server);
    }

    /// <summary>
    /// AnalyzeSettingsViewModel.LoadChannelsAsync: each channel with the server's status.
    /// </summary>
    private static async Task LoadChannelsAsync(AnalyticServiceHttp http, ServerModel.AnalyticsServer server)
    {
        server.CreateChannelsData(await http.Channels.GetAnalyticsChannelsInfoAsync(CancellationToken.None), server.Data.IsArm);
        foreach (var channel in server.Data.AnalyticsChannels)
            server.UpdateChannelData((await http.Channels.GetAnalyticsChannelAsync(channel.Index, CancellationToken.None))!,
                await http.Status.GetServerStatusAsync(CancellationToken.None), channel.Index);
    }

    [Fact]
    public async Task TheChannelListOfAServerWithChannelsLoadsEachChannelAndActsOnSeveral()
    {
        await using var stand = new Server("admin", "admin");
        var uri = await stand.StartAsync();
        var (http, server) = await ConnectAsync(uri);
        var channel = new Channel("Въезд") { IsEnabled = true };
        channel.Analytics.Detectors = [new MotionDetectorSettings { AlarmLevel = 0.3f }];
        await http.Channels.CreateAnalyticsChannelAsync(channel, CancellationToken.None);
        await http.Channels.CreateAnalyticsChannelAsync(new Channel("Выезд"), CancellationToken.None);
        (http, server) = await ConnectAsync(uri);

        await LoadChannelsAsync(http, server);
        Assert.Equal([AnalyticsDetectorType.Motion], server.Data.AnalyticsChannels[0].Analytics.Detectors.Keys);
        Assert.Empty(server.Data.AnalyticsChannels[1].Analytics.Detectors);

        var copies = await http.Channels.CopyMultipleAnalyticsChannelAsync([0, 1], http.RequestParameters, CancellationToken.None);
        Assert.Equal([2, 3], copies);
        Assert.True(await http.Channels.DisableMultipleAnalyticsChannelAsync([0, 2], http.RequestParameters, CancellationToken.None));
        Assert.True(await http.Channels.DeleteMultipleAnalyticsChannelAsync([1, 3], http.RequestParameters, CancellationToken.None));
        Assert.False(await http.Channels.EnableMultipleAnalyticsChannelAsync([2, 3], http.RequestParameters, CancellationToken.None));
        await LoadChannelsAsync(http, server);

        Assert.Equal([(0, false), (2, false)], server.Data.AnalyticsChannels.Select(c => (c.Index, c.IsEnabled)));
        Assert.Equal([AnalyticsDetectorType.Motion], server.Data.AnalyticsChannels[1].Analytics.Detectors.Keys);
        Assert.Equal(WorkingStatus.Warning, server.Data.AnalyticsChannels[1].Status!.Status);
        Assert.Equal(PerformanceStatus.None, await http.Status.GetPerformanceStatusAsync(CancellationToken.None));
    }

    /// <summary>
    /// The database page checks its connection; the face database adds, edits, deletes and restores
    /// persons through HttpPersonUploader and keeps their groups; the codes page's groups hold codes.
    /// </summary>
    [Fact]
    public async Task TheDatabaseFaceDatabaseAndCodesPagesKeepWhatTheySend()
    {
        await using var stand = new Server("admin", "admin");
        var uri = await stand.StartAsync();
        var (http, _) = await ConnectAsync(uri);
        using var database = new TcpListener(IPAddress.Loopback, 0);
        database.Start();
        var port = ((IPEndPoint)database.LocalEndpoint).Port;

        Assert.Null(await http.Storage.CheckStorageConnectionAsync(new StorageConnectionCheckSettings(new StorageConnectionSettings { Host = "127.0.0.1", Port = port }, Timeout), CancellationToken.None));
        database.Stop();
        Assert.NotNull(await http.Storage.CheckStorageConnectionAsync(new StorageConnectionCheckSettings(new StorageConnectionSettings { Host = "127.0.0.1", Port = port }, Timeout), CancellationToken.None));

        var uploader = new HttpPersonUploader(http, uri);
        var staff = new PersonGroup { ID = "1", Name = "Сотрудники" };
        Assert.True(await http.FaceRecognition.SetAllGroupsAsync([staff, new PersonGroup { ID = "2", Name = "Гости" }], http.RequestParameters, CancellationToken.None));
        var added = Assert.IsType<SuccessStatus>(await uploader.UploadAsync(new PersonData { LastName = "Иванов", Groups = [staff], Photo = [1, 2] }, CancellationToken.None)).AddedPerson;
        added.FirstName = "Пётр";
        Assert.IsType<SuccessStatus>(await uploader.EditAsync(added, CancellationToken.None));
        Assert.IsType<SuccessDeleteStatus>(await uploader.DeleteAsync(added, CancellationToken.None));

        var listed = Assert.Single(await http.FaceRecognition.GetAllPersonsAsync(http.RequestParameters, CancellationToken.None));
        Assert.Equal(("Пётр", true, "1", null), (listed.FirstName, listed.IsDeleted, Assert.Single(listed.Groups).ID, listed.Photo));
        Assert.IsType<SuccessRestoreStatus>(await uploader.RestoreAsync(added, CancellationToken.None));
        Assert.Equal([1, 2], Assert.Single(await http.FaceRecognition.GetPersonsAsync([added.PersonID], http.RequestParameters, CancellationToken.None)).Photo);

        var code = await http.AlarmCodes.CreateAsync(AlarmCodeDetailed.Create("Пропуск", "A-1", null!), CancellationToken.None);
        var group = await http.CodesGroups.CreateAsync(CodesGroupDetailed.Create("Пропуска", null!, [code]), CancellationToken.None);
        Assert.Equal(group.Id, Assert.Single((await http.AlarmCodes.ReadAsync(code.Id, CancellationToken.None)).CodesGroups).Id);
        Assert.True(await http.AlarmCodes.DeleteAsync(code.Id, CancellationToken.None));
        Assert.Empty((await http.CodesGroups.ReadAsync(group.Id, CancellationToken.None)).Codes);
    }

    /// <summary>
    /// The channel editor's groups page reads the server's channels groups; the parking services
    /// page adds, renames and deletes parking groups through ParkingGroupManipulation.
    /// </summary>
    [Fact]
    public async Task TheChannelsGroupsAndParkingGroupsAreReadAndChanged()
    {
        await using var stand = new Server("admin", "admin");
        var uri = await stand.StartAsync();
        var (http, _) = await ConnectAsync(uri);
        var gate = stand.AddChannelsGroup("Ворота");

        var group = Assert.Single(await http.ChannelsGroups.ReadAllDescriptionsAsync(CancellationToken.None));
        Assert.Equal((gate, "Ворота"), (group.Id, group.Name));
        var parkings = new ParkingGroupManipulation(http, uri);
        var parking = (await parkings.UploadAsync(new AddParkingGroup { Name = "Двор" }, CancellationToken.None))!;
        await parkings.UpdateAsync(new ModifyParkingGroup { ID = parking.ID, Modify = new AddParkingGroup { Name = "Гараж" } }, CancellationToken.None);
        Assert.Equal("Гараж", Assert.Single((await parkings.GetGroupsAsync(CancellationToken.None))!).Name);
        Assert.True(await parkings.DeleteAsync(new DeleteRequest { ID = parking.ID }, CancellationToken.None));
        Assert.False(await parkings.DeleteAsync(new DeleteRequest { ID = parking.ID }, CancellationToken.None));
    }

    /// <summary>
    /// The migrations page runs the face-template migration; while it runs the server is in service
    /// mode (the service-mode page polls its status); its report names the persons it could not
    /// move, which the page opens in the face database.
    /// </summary>
    [Fact]
    public async Task AFaceTemplateMigrationRunsAndReportsThePersonsItCouldNotMove()
    {
        await using var stand = new Server("admin", "admin") { MigrationStep = TimeSpan.FromMilliseconds(300) };
        var uri = await stand.StartAsync();
        var (http, server) = await ConnectAsync(uri);
        var uploader = new HttpPersonUploader(http, uri);
        await uploader.UploadAsync(new PersonData { LastName = "Иванов", Photo = [1] }, CancellationToken.None);
        var without = Assert.IsType<SuccessStatus>(await uploader.UploadAsync(new PersonData { LastName = "Петров" }, CancellationToken.None)).AddedPerson;
        var id = Assert.Single(server.Data.ServiceMigrations!).Id;

        Assert.True(await http.ServiceMigrations.RunMigrationsAsync(id, http.RequestParameters, CancellationToken.None));
        Assert.True((await http.Server.GetServerInfoAsync(CancellationToken.None)).IsServiceMode);
        (_, server) = await ConnectAsync(uri);
        Assert.Equal(MigrationStatus.InProgress, server.Data.ServiceMigrations!.Single().Status);
        MigrationDataInfo status;
        do
            status = (await http.ServiceMigrations.GetStatusMigrationAsync(id, http.RequestParameters, CancellationToken.None)).Convert()!;
        while (status.Status == MigrationStatus.InProgress);

        Assert.Equal((MigrationStatus.Failed, 100, 1, 1), (status.Status, status.Progress, status.SuccessfulObjectsCount, status.FailedObjectsCount));
        var report = await http.ServiceMigrations.GetReportMigrationsAsync(id, http.RequestParameters, CancellationToken.None);
        var failed = report.Convert()!.FailedObjects.OfType<ConfigGUI.Model.PersonObjectMigrationFailed>().Select(f => f.PersonObjectId.ToString()).ToList();
        Assert.Equal("Петров", Assert.Single(await http.FaceRecognition.GetPersonsAsync(failed, http.RequestParameters, CancellationToken.None)).LastName);
        Assert.Equal(without.PersonID, failed.Single());
    }

    [Fact]
    public async Task ARunningMigrationIsCancelled()
    {
        await using var stand = new Server("admin", "admin") { MigrationStep = TimeSpan.FromMinutes(1) };
        var uri = await stand.StartAsync();
        var (http, server) = await ConnectAsync(uri);
        await new HttpPersonUploader(http, uri).UploadAsync(new PersonData { LastName = "Иванов" }, CancellationToken.None);
        var id = Assert.Single(server.Data.ServiceMigrations!).Id;

        Assert.True(await http.ServiceMigrations.RunMigrationsAsync(id, http.RequestParameters, CancellationToken.None));
        Assert.False(await http.ServiceMigrations.RunMigrationsAsync(id, http.RequestParameters, CancellationToken.None));
        Assert.True(await http.ServiceMigrations.CancelMigrationsAsync(id, http.RequestParameters, CancellationToken.None));
        await Task.Delay(200);

        (_, server) = await ConnectAsync(uri);
        Assert.Equal((MigrationStatus.Cancelled, true), (server.Data.ServiceMigrations!.Single().Status, server.Data.ServiceMigrations!.Single().IsAvailable));
        Assert.False((await http.Server.GetServerInfoAsync(CancellationToken.None)).IsServiceMode);
    }

    /// <summary>
    /// The server list's settings file: a save that cannot write it says so.
    /// </summary>
    [Fact]
    public void ASaveThatCannotWriteTheServerListSaysSo()
    {
        var model = new ServerModel.DataModel();
        using (File.Open(ServerModel.AppPaths.Settings, FileMode.Open, FileAccess.Read, FileShare.None))
            Assert.False(model.Save());
        Assert.True(model.Save());
    }
}
