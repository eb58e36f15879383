// Stand-in for the entity catalog service: the vehicle routes, with vehicle models and colours. A
// vehicle is created and changed by multipart form with an optional photo.
using Microsoft.AspNetCore.Mvc;
using TelreRex.EntityCatalog.SDK.Models;
using static TelreRex.EntityCatalog.SDK.Models.EntityCatalogChangeEntityTypes;
using static TelreRex.EntityCatalog.SDK.Models.EntityCatalogChangeEventTypes;

namespace EntityCatalogService;

public static class AutosEndpoints
{
    public static void MapAutos(this IEndpointRouteBuilder api)
    {
        api.MapGet("/auto", (CatalogStore store, int? page, [FromQuery(Name = "per_page")] int? perPage,
                [FromQuery(Name = "order_by")] string? orderBy, string? sort) =>
            CatalogStore.Page(store.Autos.Values.Select(store.Fresh), page ?? 1, perPage ?? 20, orderBy ?? AutoListOrderBy.Number, sort,
                AutoListOrderBy.All, OrderKey));

        api.MapPost("/auto/search", (CatalogStore store, SearchAutosRequest request) =>
        {
            var filter = request.Filter ?? new AutoSearchFilter();
            var found = store.Autos.Values.Select(store.Fresh).Where(auto =>
                (filter.UpdatedFromUtc is null || auto.UpdatedAtUtc >= filter.UpdatedFromUtc)
                && CatalogStore.Matches(auto.Number, filter.Number, filter.Match)
                && (filter.CountryCodes is null || filter.CountryCodes.Contains(auto.Country.Code, StringComparer.OrdinalIgnoreCase))
                && store.MatchesMetadata(EntityCatalogMetadataKinds.Auto, auto.Id, filter.Metadata));
            return CatalogStore.Page(found, request.Page, request.PerPage, request.OrderBy, request.Sort, AutoListOrderBy.All, OrderKey);
        });

        api.MapGet("/auto/{id:guid}", (CatalogStore store, Guid id) => store.Fresh(CatalogStore.Find(store.Autos, id, "Auto")));

        api.MapGet("/auto/{id:guid}/photo", (CatalogStore store, Guid id) =>
        {
            CatalogStore.Find(store.Autos, id, "Auto");
            return store.PhotoOf(id);
        });

        api.MapPost("/auto", async (CatalogStore store, HttpRequest http) =>
        {
            var form = await FormFields.ReadAsync(http);
            var id = Guid.NewGuid();
            var now = DateTimeOffset.UtcNow;
            var auto = new AutoResponse(id, form.Required("number"), CountryOf(store, form.Required("countryCode")),
                ModelOf(store, form)!, ColorOf(store, form)!, OwnerOf(store, form), null, null, null, now, now)
            {
                Groups = store.GroupsOf(form.Ids("groupIds") ?? [])
            };
            if (form.File("photo") is { } photo)
            {
                auto = await WithPhotoAsync(store, http, auto, photo);
            }

            store.Autos[id] = auto;
            await store.NotifyAsync(CatalogStore.Change(Auto, Created, id) with { Auto = auto });
            return Results.Created(CatalogStore.Url(http, $"auto/{id:D}"), auto);
        });

        api.MapPatch("/auto/{id:guid}", async (CatalogStore store, HttpRequest http, Guid id) =>
        {
            var auto = store.Fresh(CatalogStore.Find(store.Autos, id, "Auto"));
            var form = await FormFields.ReadAsync(http);
            var updated = auto with
            {
                Number = form["number"] ?? auto.Number,
                Country = form.Has("countryCode") ? CountryOf(store, form.Required("countryCode")) : auto.Country,
                Model = form.Has("modelId") ? ModelOf(store, form)! : auto.Model,
                Color = form.Has("colorId") ? ColorOf(store, form)! : auto.Color,
                Owner = form.Has("ownerId") ? OwnerOf(store, form) : auto.Owner,
                Groups = form.Has("groupIds") ? store.GroupsOf(form.Ids("groupIds") ?? []) : auto.Groups,
                UpdatedAtUtc = DateTimeOffset.UtcNow,
            };
            var photo = form.File("photo");
            if (photo is not null)
            {
                updated = await WithPhotoAsync(store, http, updated, photo);
            }

            store.Autos[id] = updated;
            var changes = new AutoChangeSet(form["number"], form.Has("countryCode") ? updated.Country : null, updated.Model, updated.Color,
                form.Has("ownerId") ? updated.Owner : null, photo is null ? null : updated.PhotoContentType,
                photo is null ? null : updated.PhotoSizeInBytes, photo is null ? null : updated.PhotoDownloadUrl,
                form.Has("groupIds") ? updated.Groups.Select(group => group.Id).ToList() : null)
            {
                ModelChanged = form.Has("modelId"),
                ColorChanged = form.Has("colorId")
            };
            await store.NotifyAsync(CatalogStore.Change(Auto, Updated, id) with { AutoChanges = changes });
            return Results.Ok(updated);
        });

        CatalogStore.MapDeleteOf(api, "auto", Auto, EntityCatalogMetadataKinds.Auto, store => store.Autos);

        api.MapGet("/auto/models", (CatalogStore store) => store.AutoModels.Values.ToList());
        api.MapGet("/auto/models/{id:guid}", (CatalogStore store, Guid id) => CatalogStore.Find(store.AutoModels, id, "AutoModel"));
        api.MapPost("/auto/models/search", (CatalogStore store, SearchAutoModelsRequest request) => store.AutoModels.Values
            .Where(model => store.MatchesMetadata(EntityCatalogMetadataKinds.AutoModel, model.Id, request.Filter?.Metadata)).ToList());
        api.MapPost("/auto/models", async (CatalogStore store, CreateAutoModelRequest request) =>
        {
            var model = new AutoModelResponse(Guid.NewGuid(), Required(request.Name, "name"));
            store.AutoModels[model.Id] = model;
            await store.NotifyAsync(CatalogStore.Change(AutoModel, Created, model.Id) with { AutoModel = model });
            return model;
        });
        api.MapPatch("/auto/models/{id:guid}", async (CatalogStore store, Guid id, UpdateAutoModelRequest request) =>
        {
            var found = CatalogStore.Find(store.AutoModels, id, "AutoModel");
            var model = store.AutoModels[id] = found with { Name = request.Name ?? found.Name };
            await store.NotifyAsync(CatalogStore.Change(AutoModel, Updated, id) with { AutoModelChanges = new AutoModelChangeSet(request.Name) });
            return model;
        });
        CatalogStore.MapDeleteOf(api, "auto/models", AutoModel, EntityCatalogMetadataKinds.AutoModel, store => store.AutoModels);

        api.MapGet("/auto/colors", (CatalogStore store) => store.AutoColors.Values.ToList());
        api.MapGet("/auto/colors/{id:guid}", (CatalogStore store, Guid id) => CatalogStore.Find(store.AutoColors, id, "AutoColor"));
        api.MapPost("/auto/colors/search", (CatalogStore store, SearchAutoColorsRequest request) => store.AutoColors.Values
            .Where(color => store.MatchesMetadata(EntityCatalogMetadataKinds.AutoColor, color.Id, request.Filter?.Metadata)).ToList());
        api.MapPost("/auto/colors", async (CatalogStore store, CreateAutoColorRequest request) =>
        {
            var color = new AutoColorResponse(Guid.NewGuid(), Required(request.Name, "name"), Required(request.Value, "value"));
            store.AutoColors[color.Id] = color;
            await store.NotifyAsync(CatalogStore.Change(AutoColor, Created, color.Id) with { AutoColor = color });
            return color;
        });
        api.MapPatch("/auto/colors/{id:guid}", async (CatalogStore store, Guid id, UpdateAutoColorRequest request) =>
        {
            var found = CatalogStore.Find(store.AutoColors, id, "AutoColor");
            var color = store.AutoColors[id] = found with { Name = request.Name ?? found.Name, Value = request.Value ?? found.Value };
            await store.NotifyAsync(CatalogStore.Change(AutoColor, Updated, id) with
            {
                AutoColorChanges = new AutoColorChangeSet(request.Name, request.Value)
            });
            return color;
        });
        CatalogStore.MapDeleteOf(api, "auto/colors", AutoColor, EntityCatalogMetadataKinds.AutoColor, store => store.AutoColors);
    }

    public static string Required(string? value, string name) =>
        string.IsNullOrWhiteSpace(value) ? throw CatalogException.BadRequest($"'{name}' is required.") : value;

    private static IComparable? OrderKey(AutoResponse auto, string orderBy) => orderBy switch
    {
        AutoListOrderBy.Country => auto.Country.Code,
        AutoListOrderBy.CreatedAt => auto.CreatedAtUtc,
        AutoListOrderBy.UpdatedAt => auto.UpdatedAtUtc,
        _ => auto.Number,
    };

    private static CountryResponse CountryOf(CatalogStore store, string code) =>
        store.Countries.TryGetValue(code, out var country) ? country : throw CatalogException.BadRequest($"Unknown country '{code}'.");

    private static AutoModelResponse? ModelOf(CatalogStore store, FormFields form) =>
        form.Id("modelId") is { } id ? CatalogStore.Find(store.AutoModels, id, "AutoModel") : null;

    private static AutoColorResponse? ColorOf(CatalogStore store, FormFields form) =>
        form.Id("colorId") is { } id ? CatalogStore.Find(store.AutoColors, id, "AutoColor") : null;

    private static AutoPersonResponse? OwnerOf(CatalogStore store, FormFields form) =>
        form.Id("ownerId") is { } id ? CatalogStore.OwnerOf(CatalogStore.Find(store.Persons, id, "Person")) : null;

    private static async Task<AutoResponse> WithPhotoAsync(CatalogStore store, HttpRequest http, AutoResponse auto, IFormFile photo)
    {
        var stored = await store.StorePhotoAsync(auto.Id, photo);
        return auto with
        {
            PhotoContentType = stored.ContentType,
            PhotoSizeInBytes = stored.Content.Length,
            PhotoDownloadUrl = CatalogStore.Url(http, $"auto/{auto.Id:D}/photo"),
        };
    }
}
