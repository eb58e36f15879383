using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using ObjectStore;
using Xunit;

namespace TelreRex.Exporter.Tests;

/// <summary>
/// A job run while the caller waits (PUT /api/jobs), uploaded to the object-store stand-in.
/// </summary>
public sealed class RunJobTests : IAsyncLifetime
{
    private readonly VideoServerHost _server = new();
    private readonly WebApplication _store = ObjectStoreServer.Create("http://127.0.0.1:0");

    public Task InitializeAsync() => _store.StartAsync();

    [Fact]
    public async Task RunJobUploadsTheClipToTheObjectStore()
    {
        var storeUrl = _store.Urls.First() + "/exports";
        using var exporter = new ExporterHost(storeUrl);
        using var client = exporter.CreateClient();

        var response = await client.PutAsJsonAsync("/api/jobs", ExporterHost.Request(_server, 10, meta: new { ticket = 7 }));

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var stored = (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("objects")[0];
        Assert.Equal(7, stored.GetProperty("meta").GetProperty("meta").GetProperty("ticket").GetInt32());
        var key = stored.GetProperty("key").GetString()!;
        using var store = new HttpClient();
        var clip = await store.GetByteArrayAsync($"{_store.Urls.First()}/{Uri.EscapeDataString(key).Replace("%2F", "/")}");
        Assert.Equal(stored.GetProperty("size").GetInt64(), clip.Length);
        Assert.Equal("ftyp", System.Text.Encoding.ASCII.GetString(clip, 4, 4));
    }

    [Fact]
    public async Task RunJobIsNotAllowedWithoutAnObjectStore()
    {
        using var exporter = new ExporterHost();
        using var client = exporter.CreateClient();

        var response = await client.PutAsJsonAsync("/api/jobs", ExporterHost.Request(_server, 10));

        Assert.Equal(HttpStatusCode.MethodNotAllowed, response.StatusCode);
    }

    public async Task DisposeAsync()
    {
        await _store.DisposeAsync();
        _server.Dispose();
    }
}
