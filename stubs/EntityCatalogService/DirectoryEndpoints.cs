// Stand-in for the entity catalog service: the routes of groups, positions, divisions, division types
// and countries, all JSON.
using TelreRex.EntityCatalog.SDK.Models;
using static EntityCatalogService.AutosEndpoints;
using static TelreRex.EntityCatalog.SDK.Models.EntityCatalogChangeEntityTypes;
using static TelreRex.EntityCatalog.SDK.Models.EntityCatalogChangeEventTypes;

namespace EntityCatalogService;

public static class DirectoryEndpoints
{
    public static void MapDirectories(this IEndpointRouteBuilder api)
    {
        api.MapGet("/groups", (CatalogStore store) => store.Groups.Values.ToList());
        api.MapGet("/groups/{id:guid}", (CatalogStore store, Guid id) => CatalogStore.Find(store.Groups, id, "Group"));
        api.MapPost("/groups", async (CatalogStore store, CreateGroupRequest request) =>
        {
            var group = new GroupResponse(Guid.NewGuid(), Required(request.Name, "name"), Required(request.Color, "color"));
            store.Groups[group.Id] = group;
            await store.NotifyAsync(CatalogStore.Change(Group, Created, group.Id) with { Group = group });
            return group;
        });
        api.MapPatch("/groups/{id:guid}", async (CatalogStore store, Guid id, UpdateGroupRequest request) =>
        {
            var found = CatalogStore.Find(store.Groups, id, "Group");
            var group = store.Groups[id] = found with { Name = request.Name ?? found.Name, Color = request.Color ?? found.Color };
            await store.NotifyAsync(CatalogStore.Change(Group, Updated, id) with { GroupChanges = new GroupChangeSet(request.Name, request.Color) });
            return group;
        });
        CatalogStore.MapDeleteOf(api, "groups", Group, "Group", store => store.Groups);

        api.MapGet("/positions", (CatalogStore store) => store.Positions.Values.ToList());
        api.MapGet("/positions/{id:guid}", (CatalogStore store, Guid id) => CatalogStore.Find(store.Positions, id, "Position"));
        api.MapPost("/positions/search", (CatalogStore store, SearchPositionsRequest request) => store.Positions.Values
            .Where(position => Matches(store, EntityCatalogMetadataKinds.Position, position.Id, position.Name, request.Filter)).ToList());
        api.MapPost("/positions", async (CatalogStore store, CreatePositionRequest request) =>
        {
            var position = new PositionResponse(Guid.NewGuid(), Required(request.Name, "name"));
            store.Positions[position.Id] = position;
            await store.NotifyAsync(CatalogStore.Change(Position, Created, position.Id) with { Position = position });
            return position;
        });
        api.MapPatch("/positions/{id:guid}", async (CatalogStore store, Guid id, UpdatePositionRequest request) =>
        {
            var found = CatalogStore.Find(store.Positions, id, "Position");
            var position = store.Positions[id] = found with { Name = request.Name ?? found.Name };
            await store.NotifyAsync(CatalogStore.Change(Position, Updated, id) with { PositionChanges = new PositionChangeSet(request.Name) });
            return position;
        });
        CatalogStore.MapDeleteOf(api, "positions", Position, EntityCatalogMetadataKinds.Position, store => store.Positions);

        api.MapGet("/division_types", (CatalogStore store) => store.DivisionTypes.Values.ToList());
        api.MapGet("/divisions", (CatalogStore store) => store.Divisions.Values.ToList());
        api.MapGet("/divisions/{id:guid}", (CatalogStore store, Guid id) => CatalogStore.Find(store.Divisions, id, "Division"));
        api.MapPost("/divisions/search", (CatalogStore store, SearchDivisionsRequest request) => store.Divisions.Values
            .Where(division => Matches(store, EntityCatalogMetadataKinds.Division, division.Id, division.Name, request.Filter)).ToList());
        api.MapPost("/divisions", async (CatalogStore store, CreateDivisionRequest request) =>
        {
            var division = new DivisionResponse(Guid.NewGuid(), Required(request.Name, "name"), TypeOf(store, request.TypeId),
                ParentOf(store, request.ParentId));
            store.Divisions[division.Id] = division;
            await store.NotifyAsync(CatalogStore.Change(Division, Created, division.Id) with { Division = division });
            return division;
        });
        api.MapPatch("/divisions/{id:guid}", async (CatalogStore store, Guid id, UpdateDivisionRequest request) =>
        {
            var found = CatalogStore.Find(store.Divisions, id, "Division");
            var division = store.Divisions[id] = found with
            {
                Name = request.Name ?? found.Name,
                Type = request.TypeId is { } typeId ? TypeOf(store, typeId) : found.Type,
                ParentId = request.ParentId is not null ? ParentOf(store, request.ParentId) : found.ParentId,
            };
            var changes = new DivisionChangeSet(request.Name, request.TypeId is null ? null : division.Type, request.ParentId);
            await store.NotifyAsync(CatalogStore.Change(Division, Updated, id) with { DivisionChanges = changes });
            return division;
        });
        CatalogStore.MapDeleteOf(api, "divisions", Division, EntityCatalogMetadataKinds.Division, store => store.Divisions);

        api.MapGet("/countries", (CatalogStore store) => store.Countries.Values.ToList());
        api.MapGet("/countries/{code}", (CatalogStore store, string code) =>
            store.Countries.TryGetValue(code, out var country) ? country : throw CatalogException.NotFound("Country", code));
    }

    private static bool Matches(CatalogStore store, string kind, Guid id, string name, NamedSearchFilter? filter) => filter is null
        || CatalogStore.Matches(name, filter.Name, filter.Match) && store.MatchesMetadata(kind, id, filter.Metadata);

    private static DivisionTypeResponse TypeOf(CatalogStore store, Guid typeId) =>
        store.DivisionTypes.TryGetValue(typeId, out var type) ? type : throw CatalogException.BadRequest($"Unknown division type '{typeId}'.");

    private static Guid? ParentOf(CatalogStore store, Guid? parentId) =>
        parentId is { } id ? CatalogStore.Find(store.Divisions, id, "Division").Id : null;
}
