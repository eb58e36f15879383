// Stand-in for the entity catalog service: the persons routes. A person is created and changed by
// multipart form with its photo; the display photo is the original as uploaded.
using Microsoft.AspNetCore.Mvc;
using TelreRex.EntityCatalog.SDK.Models;
using static TelreRex.EntityCatalog.SDK.Models.EntityCatalogChangeEntityTypes;
using static TelreRex.EntityCatalog.SDK.Models.EntityCatalogChangeEventTypes;

namespace EntityCatalogService;

public static class PersonsEndpoints
{
    public static void MapPersons(this IEndpointRouteBuilder api)
    {
        api.MapGet("/persons", (CatalogStore store, int? page, [FromQuery(Name = "per_page")] int? perPage,
                [FromQuery(Name = "order_by")] string? orderBy, string? sort) =>
            CatalogStore.Page(store.Persons.Values.Select(store.Fresh), page ?? 1, perPage ?? 20, orderBy ?? PersonListOrderBy.LastName,
                sort, PersonListOrderBy.All, OrderKey));

        api.MapPost("/persons/search", (CatalogStore store, SearchPersonsRequest request) =>
        {
            var filter = request.Filter ?? new PersonSearchFilter();
            var found = store.Persons.Values.Select(store.Fresh).Where(person =>
                (filter.UpdatedFromUtc is null || person.UpdatedAtUtc >= filter.UpdatedFromUtc)
                && CatalogStore.Matches(person.LastName, filter.LastName, filter.Match)
                && CatalogStore.Matches(person.FirstName, filter.FirstName, filter.Match)
                && CatalogStore.Matches(person.Patronymic, filter.Patronymic, filter.Match)
                && store.MatchesMetadata(EntityCatalogMetadataKinds.Person, person.Id, filter.Metadata));
            return CatalogStore.Page(found, request.Page, request.PerPage, request.OrderBy, request.Sort, PersonListOrderBy.All, OrderKey);
        });

        api.MapGet("/persons/{id:guid}", (CatalogStore store, Guid id) => store.Fresh(CatalogStore.Find(store.Persons, id, "Person")));

        api.MapGet("/persons/{id:guid}/photos/{size:regex(^(original|display)$)}", (CatalogStore store, Guid id) =>
        {
            CatalogStore.Find(store.Persons, id, "Person");
            return store.PhotoOf(id);
        });

        api.MapPost("/persons", async (CatalogStore store, HttpRequest http) =>
        {
            var form = await FormFields.ReadAsync(http);
            var id = Guid.NewGuid();
            var now = DateTimeOffset.UtcNow;
            var person = new PersonResponse(id, form.Required("lastName"), form.Required("firstName"), form.Required("patronymic"),
                form.Enum<PersonGender>("gender") ?? throw CatalogException.BadRequest("'gender' is required."),
                null!, 0, null!, null!, 0, null!, now, now, form.Date("birthDate"), PositionOf(store, form))
            {
                Groups = store.GroupsOf(form.Ids("groupIds") ?? [])
            };
            person = await WithPhotoAsync(store, http, person, form.File("photo") ?? throw CatalogException.BadRequest("'photo' is required."));
            store.Persons[id] = person;
            await store.NotifyAsync(CatalogStore.Change(Person, Created, id) with { Person = person });
            return Results.Created(CatalogStore.Url(http, $"persons/{id:D}"), person);
        });

        api.MapPatch("/persons/{id:guid}", async (CatalogStore store, HttpRequest http, Guid id) =>
        {
            var person = store.Fresh(CatalogStore.Find(store.Persons, id, "Person"));
            var form = await FormFields.ReadAsync(http);
            var updated = person with
            {
                LastName = form["lastName"] ?? person.LastName,
                FirstName = form["firstName"] ?? person.FirstName,
                Patronymic = form["patronymic"] ?? person.Patronymic,
                Gender = form.Enum<PersonGender>("gender") ?? person.Gender,
                BirthDate = form.Has("birthDate") ? form.Date("birthDate") : person.BirthDate,
                Position = form.Has("positionId") ? PositionOf(store, form) : person.Position,
                Groups = form.Has("groupIds") ? store.GroupsOf(form.Ids("groupIds") ?? []) : person.Groups,
                UpdatedAtUtc = DateTimeOffset.UtcNow,
            };
            var photo = form.File("photo");
            if (photo is not null)
            {
                updated = await WithPhotoAsync(store, http, updated, photo);
            }

            store.Persons[id] = updated;
            var changes = new PersonChangeSet(form["lastName"], form["firstName"], form["patronymic"], form.Enum<PersonGender>("gender"),
                photo is null ? null : updated.OriginalPhotoContentType, photo is null ? null : updated.OriginalPhotoSizeInBytes,
                photo is null ? null : updated.OriginalPhotoDownloadUrl, photo is null ? null : updated.DisplayPhotoContentType,
                photo is null ? null : updated.DisplayPhotoSizeInBytes, photo is null ? null : updated.DisplayPhotoDownloadUrl,
                form.Has("birthDate") ? updated.BirthDate : null, form.Has("groupIds") ? updated.Groups.Select(group => group.Id).ToList() : null, updated.Position)
            {
                PositionChanged = form.Has("positionId")
            };
            await store.NotifyAsync(CatalogStore.Change(Person, Updated, id) with { PersonChanges = changes });
            return Results.Ok(updated);
        });

        CatalogStore.MapDeleteOf(api, "persons", Person, EntityCatalogMetadataKinds.Person, store => store.Persons);
    }

    private static IComparable? OrderKey(PersonResponse person, string orderBy) => orderBy switch
    {
        PersonListOrderBy.FirstName => person.FirstName,
        PersonListOrderBy.CreatedAt => person.CreatedAtUtc,
        PersonListOrderBy.UpdatedAt => person.UpdatedAtUtc,
        _ => person.LastName,
    };

    private static PositionResponse? PositionOf(CatalogStore store, FormFields form) =>
        form.Id("positionId") is { } positionId ? CatalogStore.Find(store.Positions, positionId, "Position") : null;

    private static async Task<PersonResponse> WithPhotoAsync(CatalogStore store, HttpRequest http, PersonResponse person, IFormFile photo)
    {
        var stored = await store.StorePhotoAsync(person.Id, photo);
        return person with
        {
            OriginalPhotoContentType = stored.ContentType,
            OriginalPhotoSizeInBytes = stored.Content.Length,
            OriginalPhotoDownloadUrl = CatalogStore.Url(http, $"persons/{person.Id:D}/photos/original"),
            DisplayPhotoContentType = stored.ContentType,
            DisplayPhotoSizeInBytes = stored.Content.Length,
            DisplayPhotoDownloadUrl = CatalogStore.Url(http, $"persons/{person.Id:D}/photos/display"),
        };
    }
}
