using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace TelreRex.Integrations.PercoWeb.Tests;

/// <summary>
/// The service, in process, with its settings in a folder of its own, against a stand-in
/// access-control server (one verify point, 1, on reader device 10 with template 5, bound to
/// channel 0) and a stand-in analytics server (channel 0, its database on 127.0.0.2), both started
/// anew for each test.
/// </summary>
public abstract class ServiceTests : IAsyncLifetime
{
    protected const string AdminLogin = "admin";
    protected const string AdminPassword = "admin-secret";
    protected const string AnalyticsLogin = "analytics";
    protected const string AnalyticsPassword = "analytics-secret";
    protected const string PercoLogin = "perco";
    protected const string PercoPassword = "perco-secret";

    protected readonly AnalyticsServer.Server Analytics = new(AnalyticsLogin, AnalyticsPassword);
    protected readonly PercoWebServer.Server Perco = new(PercoLogin, PercoPassword);
    protected readonly string ContentRoot = Directory.CreateTempSubdirectory("percoweb-tests").FullName;
    protected Uri AnalyticsUri = null!;
    protected Uri PercoUri = null!;
    protected HttpClient Client = null!;
    private WebApplicationFactory<Program> _factory = null!;

    /// <summary>
    /// The password the service is set to log in to the access-control server with.
    /// </summary>
    protected virtual string ConfiguredPercoPassword => PercoPassword;

    public async Task InitializeAsync()
    {
        AnalyticsUri = await Analytics.StartAsync();
        PercoUri = await Perco.StartAsync();
        Perco.Points.Add(new PercoWebServer.Server.VerifyPoint(1, "Проходная", 5, 10, 1));
        Perco.DeviceWaitSeconds[10] = 5;
        await SetUpAnalyticsAsync(Analytics, AnalyticsUri, "127.0.0.2");
        await File.WriteAllTextAsync(Path.Combine(ContentRoot, "appsettings.json"), new JsonObject
        {
            ["Credentials"] = new JsonObject { ["Login"] = AdminLogin, ["Password"] = AdminPassword },
            ["PercoWebServer"] = new JsonObject
            {
                ["Uri"] = PercoUri.ToString(),
                ["Credentials"] = new JsonObject { ["Login"] = PercoLogin, ["Password"] = ConfiguredPercoPassword }
            },
            ["AnalyticsServers"] = new JsonArray(new JsonObject
            {
                ["Uri"] = AnalyticsUri.ToString(),
                ["Credentials"] = new JsonObject { ["Login"] = AnalyticsLogin, ["Password"] = AnalyticsPassword },
                ["Pairs"] = new JsonArray(new JsonObject { ["VerifyPointId"] = 1, ["ChannelIndex"] = 0 })
            })
        }.ToJsonString());
        _factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder => builder.UseContentRoot(ContentRoot));
        Client = _factory.CreateClient();
        // Logged in to the access-control server once its socket has opened the point's template.
        if (ConfiguredPercoPassword == PercoPassword)
            await EventuallyAsync(() => Task.FromResult(Perco.IsOpened(5)));
    }

    public async Task DisposeAsync()
    {
        await _factory.DisposeAsync();
        await Analytics.DisposeAsync();
        await Perco.DisposeAsync();
        Directory.Delete(ContentRoot, true);
    }

    /// <summary>
    /// Gives an analytics stand-in its channel 0 and its database host.
    /// </summary>
    protected static async Task SetUpAnalyticsAsync(AnalyticsServer.Server analytics, Uri uri, string databaseHost)
    {
        await SendToAnalyticsAsync(uri, HttpMethod.Post, "api/channels/", new { Name = "Проходная", IsEnabled = true });
        await SendToAnalyticsAsync(uri, HttpMethod.Put, "api/storage", new { Connection = new { Host = databaseHost, Port = 5432 } });
    }

    protected static async Task<JsonNode?> SendToAnalyticsAsync(Uri uri, HttpMethod method, string route, object body)
    {
        using var client = new HttpClient { BaseAddress = uri };
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
            Convert.ToBase64String(Encoding.UTF8.GetBytes($"{AnalyticsLogin}:{AnalyticsPassword}")));
        using var response = await client.SendAsync(new HttpRequestMessage(method, route) { Content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json") });
        response.EnsureSuccessStatusCode();
        var text = await response.Content.ReadAsStringAsync();
        return string.IsNullOrEmpty(text) ? null : JsonNode.Parse(text);
    }

    protected async Task<string> LoginAsync()
    {
        using var response = await Client.PostAsJsonAsync("api/v1/auth/login", new { login = AdminLogin, password = AdminPassword });
        response.EnsureSuccessStatusCode();
        var token = (await response.Content.ReadFromJsonAsync<JsonObject>())!["token"]!.GetValue<string>();
        Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return token;
    }

    /// <summary>
    /// Repeats until it holds or ten seconds pass.
    /// </summary>
    protected static async Task EventuallyAsync(Func<Task<bool>> condition)
    {
        var until = DateTime.UtcNow.AddSeconds(10);
        while (!await condition())
        {
            Assert.True(DateTime.UtcNow < until, "the condition did not come true in ten seconds");
            await Task.Delay(100);
        }
    }
}
