using EntityCatalogService;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Logging.Abstractions;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Services.SynchronizationCatalog;
using TelreRex.EntityCatalog.SDK;
using TelreRex.EntityCatalog.SDK.Models;

namespace TelreRex.Analytics.Core.Tests;

/// <summary>
/// The cars' part of the catalog sync against the entity catalog's stand-in: models, colours and
/// cars come into the plate store under the catalog's ids.
/// </summary>
public sealed class CatalogSyncTests : IAsyncLifetime
{
    private const string Token = "catalog-token";
    private readonly string _directory = Directory.CreateTempSubdirectory("analytics-catalog-").FullName;
    private WebApplication _catalog;
    private EntityCatalogClient _client;
    private SqliteCarsDatabase _cars;

    public async Task InitializeAsync()
    {
        _catalog = CatalogServer.Create("http://127.0.0.1:0", Token);
        await _catalog.StartAsync();
        _client = new EntityCatalogClient(new HttpClient { BaseAddress = new Uri(_catalog.Urls.First() + "/api/v1/") },
            () => Task.FromResult<string>(Token));
        var configuration = new ConfigurationManager(Path.Combine(_directory, "channels.json"), null, new ServerInformation(),
            NullLogger<ConfigurationManager>.Instance);
        _cars = new SqliteCarsDatabase($"Data Source={Path.Combine(_directory, "analytics.db")};Pooling=False", configuration, new ChannelMarkerService());
    }

    [Fact]
    public async Task A_full_sync_takes_the_catalog_cars_with_their_models_and_colours_and_drops_the_others()
    {
        var model = await _client.SendAsync(new TelreRex.EntityCatalog.SDK.Requests.Autos.CreateAutoModelApiRequest(new CreateAutoModelRequest("Lada")));
        var color = await _client.SendAsync(new TelreRex.EntityCatalog.SDK.Requests.Autos.CreateAutoColorApiRequest(new CreateAutoColorRequest("White", "#FFFFFF")));
        var auto = await _client.CreateAutoAsync(new CreateAutoRequest("A123BC", "RU", model.Id, color.Id));
        await _cars.AddCarAsync(new CarInfoAddRequest(new UnknownUser()) { CarInformation = new CarInformation { Number = "OLD1" } }, default);

        await new AutoSynchronizer(_client, _cars, NullLogger.Instance).SyncAsync(default);

        var car = Assert.Single(await _cars.GetAllCarsAsync(null, default));
        Assert.Equal(auto.Id, car.ID);
        Assert.Equal(("A123BC", "RU"), (car.Number, car.Country));
        Assert.Equal(model.Id, car.Model.ID);
        Assert.Equal("Lada", car.Model.Model);
        Assert.Equal(0xFFFFFFFFu, car.Color.Color);
        Assert.Equal(car.ID, (await _cars.FindCarByNumberAsync("A123BC", "RU", default)).CarProperties.ID);
    }

    public async Task DisposeAsync()
    {
        await _catalog.DisposeAsync();
        Directory.Delete(_directory, true);
    }
}
