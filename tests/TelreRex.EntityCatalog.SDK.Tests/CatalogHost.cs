using EntityCatalogService;
using Microsoft.AspNetCore.Builder;
using TelreRex.EntityCatalog.SDK;
using TelreRex.EntityCatalog.SDK.Models;

namespace TelreRex.EntityCatalog.SDK.Tests;

/// <summary>
/// The catalog stand-in on a free loopback port, requiring a bearer token, and an SDK client that
/// sends it.
/// </summary>
internal sealed class CatalogHost : IAsyncDisposable
{
    public const string AccessToken = "test-token";

    private readonly WebApplication _app;

    private CatalogHost(WebApplication app)
    {
        _app = app;
        BaseAddress = new Uri(app.Urls.First() + "/");
        Client = new EntityCatalogClient(new HttpClient { BaseAddress = new Uri(BaseAddress, "api/v1/") }, TokenAsync);
    }

    public Uri BaseAddress { get; }

    public EntityCatalogClient Client { get; }

    public static async Task<CatalogHost> StartAsync()
    {
        var app = CatalogServer.Create("http://127.0.0.1:0", AccessToken);
        await app.StartAsync();
        return new CatalogHost(app);
    }

    public static Task<string?> TokenAsync() => Task.FromResult<string?>(AccessToken);

    public static UploadFile Photo(byte[] content, string fileName) => new(new MemoryStream(content), fileName, "image/jpeg");

    public ValueTask DisposeAsync() => _app.DisposeAsync();
}
