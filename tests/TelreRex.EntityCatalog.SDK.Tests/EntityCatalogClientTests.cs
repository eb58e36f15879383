using System.Net;
using System.Text.Json;
using TelreRex.EntityCatalog.SDK.Models;
using TelreRex.EntityCatalog.SDK.Requests.Autos;
using TelreRex.EntityCatalog.SDK.Sys;
using Xunit;

namespace TelreRex.EntityCatalog.SDK.Tests;

public class EntityCatalogClientTests
{
    [Fact]
    public async Task Persons_are_created_listed_searched_changed_with_photos_and_deleted()
    {
        await using var host = await CatalogHost.StartAsync();
        var client = host.Client;
        var group = await client.CreateGroupAsync(new CreateGroupRequest("Staff", "#00FF00"));
        var position = await client.CreatePositionAsync(new CreatePositionRequest("Guard"));
        byte[] photo = [1, 2, 3, 4];

        var ivanov = await client.CreatePersonAsync(new CreatePersonRequest("Ivanov", "Ivan", "Ivanovich", PersonGender.Male,
            CatalogHost.Photo(photo, "ivanov.jpg"), new DateOnly(1990, 5, 1), [group.Id], position.Id));
        await client.CreatePersonAsync(new CreatePersonRequest("Petrov", "Petr", "Petrovich", PersonGender.Male, CatalogHost.Photo([9], "p.jpg")));

        var firstPage = await client.ListPersonsAsync(new ListPersonsOptions(PerPage: 1));
        Assert.Equal((2, 2, "Ivanov"), (firstPage.TotalItems, firstPage.TotalPages, firstPage.Items.Single().LastName));
        var found = await client.SearchPersonsAsync(new SearchPersonsRequest(new PersonSearchFilter(LastName: "pet")));
        Assert.Equal("Petrov", found.Items.Single().LastName);

        var read = await client.GetPersonAsync(ivanov.Id);
        Assert.Equal(("Guard", "Staff", new DateOnly(1990, 5, 1)), (read.Position?.Name, read.Groups.Single().Name, read.BirthDate));

        var changed = await client.UpdatePersonAsync(ivanov.Id, new UpdatePersonRequest(FirstName: "Ivan II", PositionId: Optional<Guid>.Null));
        Assert.Equal(("Ivan II", null, new DateOnly(1990, 5, 1)), (changed.FirstName, changed.Position, changed.BirthDate));

        var original = await client.GetPersonOriginalPhotoAsync(ivanov.Id);
        Assert.Equal(photo, original.Content);
        Assert.Equal(("image/jpeg", "ivanov.jpg"), (original.ContentType, original.FileName));
        using var display = new MemoryStream();
        await client.DownloadPersonDisplayPhotoAsync(ivanov.Id, display);
        Assert.Equal(photo, display.ToArray());

        await client.DeletePersonAsync(ivanov.Id);
        Assert.Equal("Petrov", (await client.ListPersonsAsync()).Items.Single().LastName);
    }

    [Fact]
    public async Task Vehicles_with_photo_model_and_colour_are_created_listed_searched_changed_and_deleted()
    {
        await using var host = await CatalogHost.StartAsync();
        var client = host.Client;
        var model = await client.SendAsync(new CreateAutoModelApiRequest(new CreateAutoModelRequest("Lada Vesta")));
        var color = await client.SendAsync(new CreateAutoColorApiRequest(new CreateAutoColorRequest("White", "#FFFFFF")));
        var group = await client.CreateGroupAsync(new CreateGroupRequest("Fleet", "#0000FF"));

        var auto = await client.CreateAutoAsync(new CreateAutoRequest("A123BC77", "RU", model.Id, color.Id,
            Photo: CatalogHost.Photo([7, 7], "car.jpg"), GroupIds: [group.Id]));

        Assert.Equal(model, (await client.ListAutoModelsAsync()).Single());
        Assert.Equal(color, (await client.ListAutoColorsAsync()).Single());
        var listed = (await client.ListAutosAsync(new ListAutosOptions(1, 100, AutoListOrderBy.UpdatedAt, SortDirection.Desc))).Items.Single();
        Assert.Equal(("RUS", "Lada Vesta", "White", "Fleet"), (listed.Country.Alpha3, listed.Model.Name, listed.Color.Name, listed.Groups.Single().Name));
        Assert.Equal(new byte[] { 7, 7 }, (await client.GetAutoPhotoAsync(auto.Id)).Content);

        await client.UpdateAutoAsync(auto.Id, new UpdateAutoRequest(Number: "B456CD77"));
        var found = await client.SearchAutosAsync(new SearchAutosRequest(new AutoSearchFilter(Number: "B456")));
        Assert.Equal("B456CD77", found.Items.Single().Number);

        await client.DeleteAutoAsync(auto.Id);
        Assert.Empty((await client.ListAutosAsync()).Items);
    }

    [Fact]
    public async Task Groups_divisions_positions_and_countries_are_kept()
    {
        await using var host = await CatalogHost.StartAsync();
        var client = host.Client;

        var group = await client.CreateGroupAsync(new CreateGroupRequest("Visitors", "#FF0000"));
        await client.UpdateGroupAsync(group.Id, new UpdateGroupRequest(Color: "#FF8800"));
        Assert.Equal(group with { Color = "#FF8800" }, await client.GetGroupAsync(group.Id));
        await client.DeleteGroupAsync(group.Id);
        Assert.Empty(await client.ListGroupsAsync());

        var type = (await client.ListDivisionTypesAsync()).First();
        var headquarters = await client.CreateDivisionAsync(new CreateDivisionRequest("Headquarters", type.Id));
        var security = await client.CreateDivisionAsync(new CreateDivisionRequest("Security", type.Id, headquarters.Id));
        await client.UpdateDivisionAsync(security.Id, new UpdateDivisionRequest(Name: "Security service"));
        var division = (await client.SearchDivisionsAsync(new SearchDivisionsRequest(new NamedSearchFilter("service", Match: TextMatchMode.Contains)))).Single();
        Assert.Equal(("Security service", headquarters.Id, type.Name), (division.Name, division.ParentId, division.Type.Name));

        var position = await client.CreatePositionAsync(new CreatePositionRequest("Operator"));
        await client.UpdatePositionAsync(position.Id, new UpdatePositionRequest("Senior operator"));
        Assert.Equal("Senior operator", (await client.SearchPositionsAsync(new SearchPositionsRequest(new NamedSearchFilter("senior")))).Single().Name);
        await client.DeletePositionAsync(position.Id);
        Assert.Empty(await client.ListPositionsAsync());

        Assert.Equal("RUS", (await client.GetCountryAsync("RU")).Alpha3);
        Assert.Contains(await client.ListCountriesAsync(), country => country.Code == "KZ");
    }

    [Fact]
    public async Task Metadata_is_upserted_merged_and_deleted()
    {
        await using var host = await CatalogHost.StartAsync();
        var client = host.Client;
        var person = await client.CreatePersonAsync(new CreatePersonRequest("Sidorov", "Sidor", "Sidorovich", PersonGender.Male,
            CatalogHost.Photo([1], "s.jpg")));

        var upserted = await client.UpsertPersonMetadataAsync(person.Id, "access", Json("""{"level":1,"zones":{"a":true}}"""));
        var merged = await client.MergePersonMetadataAsync(person.Id, "access", Json("""{"zones":{"b":true}}"""), upserted.Version);

        Assert.Equal((1u, 2u), (upserted.Version, merged.Version));
        Assert.Equal("""{"level":1,"zones":{"a":true,"b":true}}""", (await client.GetPersonMetadataAsync(person.Id, "access")).Data.GetRawText());
        Assert.Equal("access", (await client.ListPersonMetadataAsync(person.Id)).Keys.Single());

        await client.DeletePersonMetadataAsync(person.Id, "access");
        Assert.Empty(await client.ListPersonMetadataAsync(person.Id));
    }

    [Fact]
    public async Task A_metadata_write_against_a_stale_version_is_refused()
    {
        await using var host = await CatalogHost.StartAsync();
        var client = host.Client;
        var position = await client.CreatePositionAsync(new CreatePositionRequest("Driver"));
        await client.UpsertPositionMetadataAsync(position.Id, "hr", Json("""{"grade":1}"""));
        await client.UpsertPositionMetadataAsync(position.Id, "hr", Json("""{"grade":2}"""));

        var error = await Assert.ThrowsAsync<EntityCatalogApiException>(() =>
            client.UpsertPositionMetadataAsync(position.Id, "hr", Json("""{"grade":3}"""), expectedVersion: 1));

        Assert.Equal(HttpStatusCode.PreconditionFailed, error.StatusCode);
        Assert.Equal(2u, (await client.GetPositionMetadataAsync(position.Id, "hr")).Version);
    }

    [Fact]
    public async Task A_missing_entity_fails_with_the_service_problem()
    {
        await using var host = await CatalogHost.StartAsync();
        var id = Guid.NewGuid();

        IApiException error = await Assert.ThrowsAsync<EntityCatalogApiException>(() => host.Client.GetPersonAsync(id));

        Assert.Equal((HttpStatusCode.NotFound, 404), (error.StatusCode, error.Problem?.Status));
        Assert.Contains(id.ToString(), error.Problem?.Detail);
    }

    [Fact]
    public async Task A_server_error_without_a_problem_body_fails_with_its_status()
    {
        var server = new HttpClient(new FailingHandler()) { BaseAddress = new Uri("http://127.0.0.1/api/v1/") };
        var client = new EntityCatalogClient(server);

        var error = await Assert.ThrowsAsync<EntityCatalogApiException>(() => client.ListGroupsAsync());

        Assert.Equal((HttpStatusCode.InternalServerError, null, "500 Internal Server Error"), (error.StatusCode, error.Problem, error.Message));
    }

    private static JsonElement Json(string text) => JsonDocument.Parse(text).RootElement;

    private sealed class FailingHandler : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
            Task.FromResult(new HttpResponseMessage(HttpStatusCode.InternalServerError) { Content = new StringContent("upstream failed") });
    }
}
