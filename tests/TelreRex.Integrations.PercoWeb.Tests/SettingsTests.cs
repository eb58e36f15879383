using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Xunit;

namespace TelreRex.Integrations.PercoWeb.Tests;

public class SettingsTests : ServiceTests
{
    private const string Host = "127.0.0.1";

    [Fact]
    public async Task Bindings_are_added_and_removed_and_saved_to_the_settings_file()
    {
        Perco.Points.Add(new PercoWebServer.Server.VerifyPoint(2, "Гараж", 6, 11, 1));
        await LoginAsync();

        using var added = await Client.PostAsJsonAsync($"api/v1/settings/analyticsServers/{Host}", new { verifyPointId = 2, channelIndex = 0 });
        Assert.Equal(HttpStatusCode.OK, added.StatusCode);
        Assert.Contains("\"VerifyPointId\": 2", await File.ReadAllTextAsync(Path.Combine(ContentRoot, "appsettings.json")));

        using var deleted = await Client.DeleteAsync($"api/v1/settings/analyticsServers/{Host}/1");
        Assert.Equal(HttpStatusCode.NoContent, deleted.StatusCode);
        await EventuallyAsync(async () => (await PairsAsync()).SequenceEqual([2u]));
    }

    [Fact]
    public async Task A_binding_to_an_unknown_point_or_channel_is_refused()
    {
        await LoginAsync();

        using var unknownPoint = await Client.PostAsJsonAsync($"api/v1/settings/analyticsServers/{Host}", new { verifyPointId = 9, channelIndex = 0 });
        Assert.Equal(HttpStatusCode.NotFound, unknownPoint.StatusCode);
        Assert.Contains("9", (await unknownPoint.Content.ReadFromJsonAsync<string[]>())!.Single());

        using var unknownChannel = await Client.PostAsJsonAsync($"api/v1/settings/analyticsServers/{Host}", new { verifyPointId = 1, channelIndex = 4 });
        Assert.Equal(HttpStatusCode.NotFound, unknownChannel.StatusCode);
    }

    [Fact]
    public async Task A_second_analytics_server_must_share_the_database_and_not_keep_it_on_localhost()
    {
        await using var second = new AnalyticsServer.Server(AnalyticsLogin, AnalyticsPassword);
        var secondUri = new UriBuilder(await second.StartAsync()) { Host = "localhost" }.Uri;
        await LoginAsync();
        var details = new { uri = secondUri, credentials = new { login = AnalyticsLogin, password = AnalyticsPassword } };

        await SetUpAnalyticsAsync(second, secondUri, "127.0.0.1");
        using var onLocalhost = await Client.PostAsJsonAsync("api/v1/settings/analyticsServers", details);
        Assert.Equal(HttpStatusCode.BadRequest, onLocalhost.StatusCode);
        Assert.Contains("127.0.0.1", (await onLocalhost.Content.ReadFromJsonAsync<string[]>())!.Single());

        await SendToAnalyticsAsync(secondUri, HttpMethod.Put, "api/storage", new { Connection = new { Host = "127.0.0.3", Port = 5432 } });
        using var elsewhere = await Client.PostAsJsonAsync("api/v1/settings/analyticsServers", details);
        Assert.Equal(HttpStatusCode.BadRequest, elsewhere.StatusCode);

        await SendToAnalyticsAsync(secondUri, HttpMethod.Put, "api/storage", new { Connection = new { Host = "127.0.0.2", Port = 5432 } });
        using var shared = await Client.PostAsJsonAsync("api/v1/settings/analyticsServers", details);
        Assert.Equal(HttpStatusCode.OK, shared.StatusCode);
        await EventuallyAsync(async () => (await SettingsAsync())["analyticsServers"]!.AsArray().Count == 2);

        Assert.Equal(HttpStatusCode.NoContent, (await Client.DeleteAsync("api/v1/settings/analyticsServers/localhost")).StatusCode);
        await EventuallyAsync(async () => (await SettingsAsync())["analyticsServers"]!.AsArray().Count == 1);
    }

    [Fact]
    public async Task The_access_control_server_is_moved_to_an_absolute_address_only()
    {
        await LoginAsync();
        var credentials = new { login = PercoLogin, password = PercoPassword };

        using var relative = await Client.PatchAsJsonAsync("api/v1/settings/perco", new { uri = "perco/", credentials });
        Assert.Equal(HttpStatusCode.BadRequest, relative.StatusCode);

        using var moved = await Client.PatchAsJsonAsync("api/v1/settings/perco", new { uri = "http://127.0.0.1:1/", credentials });
        Assert.Equal(HttpStatusCode.OK, moved.StatusCode);
        await EventuallyAsync(async () => (await SettingsAsync())["percoWebServerUri"]!.GetValue<string>() == "http://127.0.0.1:1/");
    }

    [Fact]
    public async Task The_channels_the_verify_points_and_the_version_are_listed()
    {
        await LoginAsync();

        var channel = (await Client.GetFromJsonAsync<JsonArray>($"api/v1/analyticsServers/{Host}/channels"))!.Single()!;
        Assert.Equal((0, "Проходная", true), (channel["index"]!.GetValue<int>(), channel["name"]!.GetValue<string>(), channel["isEnable"]!.GetValue<bool>()));
        var point = (await Client.GetFromJsonAsync<JsonArray>("api/v1/perco/verification/points"))!.Single()!;
        Assert.Equal((1, "Проходная"), (point["id"]!.GetValue<int>(), point["name"]!.GetValue<string>()));
        var version = await Client.GetFromJsonAsync<JsonObject>("api/v1/version");
        Assert.False(string.IsNullOrEmpty(version!["version"]!.GetValue<string>()));
    }

    [Fact]
    public async Task An_unknown_host_is_not_found_and_servers_gone_are_reported()
    {
        await LoginAsync();
        Assert.Equal(HttpStatusCode.NotFound, (await Client.GetAsync("api/v1/analyticsServers/nowhere/channels")).StatusCode);

        await Analytics.DisposeAsync();
        using var channels = await Client.GetAsync($"api/v1/analyticsServers/{Host}/channels");
        Assert.Equal(HttpStatusCode.BadRequest, channels.StatusCode);
        Assert.Contains(AnalyticsUri.Authority, (await channels.Content.ReadFromJsonAsync<string[]>())!.Single());

        await Perco.DisposeAsync();
        Assert.Equal(HttpStatusCode.BadRequest, (await Client.GetAsync("api/v1/perco/verification/points")).StatusCode);
    }

    [Fact]
    public async Task The_service_logs_in_again_to_an_access_control_server_that_restarted()
    {
        await LoginAsync();
        await Perco.DisposeAsync();
        await using var restarted = new PercoWebServer.Server(PercoLogin, PercoPassword);
        await restarted.StartAsync(PercoUri.Port);

        Assert.Equal(HttpStatusCode.OK, (await Client.GetAsync("api/v1/perco/verification/points")).StatusCode);
    }

    private async Task<JsonObject> SettingsAsync() => (await Client.GetFromJsonAsync<JsonObject>("api/v1/settings"))!;

    private async Task<List<uint>> PairsAsync() =>
        [.. (await SettingsAsync())["analyticsServers"]!.AsArray().Single()!["pairs"]!.AsArray().Select(r => r!["verifyPointId"]!.GetValue<uint>())];
}
