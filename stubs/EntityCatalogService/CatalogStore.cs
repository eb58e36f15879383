// Stand-in for the entity catalog service: its in-memory data, the rules its queries share (paging,
// text and metadata filters) and the change notifications it sends.
using System.Text.Json;
using Microsoft.AspNetCore.SignalR;
using TelreRex.EntityCatalog.SDK.Models;

namespace EntityCatalogService;

public sealed class CatalogStore(IHubContext<NotificationsHub> hub)
{
    public sealed record StoredFile(byte[] Content, string ContentType, string FileName);

    public Dictionary<Guid, PersonResponse> Persons { get; } = [];
    public Dictionary<Guid, AutoResponse> Autos { get; } = [];
    public Dictionary<Guid, AutoModelResponse> AutoModels { get; } = [];
    public Dictionary<Guid, AutoColorResponse> AutoColors { get; } = [];
    public Dictionary<Guid, GroupResponse> Groups { get; } = [];
    public Dictionary<Guid, PositionResponse> Positions { get; } = [];
    public Dictionary<Guid, DivisionResponse> Divisions { get; } = [];
    public Dictionary<Guid, StoredFile> Photos { get; } = [];
    public Dictionary<(string Kind, string Id, string Namespace), EntityMetadataResponse> Metadata { get; } = [];

    /// <summary>
    /// Reference data the service ships with: division types and countries are only read.
    /// </summary>
    public Dictionary<Guid, DivisionTypeResponse> DivisionTypes { get; } = new[] { "Department", "Branch", "Office" }
        .Select(name => new DivisionTypeResponse(Guid.NewGuid(), name))
        .ToDictionary(type => type.Id);

    public Dictionary<string, CountryResponse> Countries { get; } = new[]
    {
        new CountryResponse("RU", "RUS", "643", "Russian Federation"),
        new CountryResponse("BY", "BLR", "112", "Belarus"),
        new CountryResponse("KZ", "KAZ", "398", "Kazakhstan"),
        new CountryResponse("DE", "DEU", "276", "Germany"),
    }.ToDictionary(country => country.Code, StringComparer.OrdinalIgnoreCase);

    public static T Find<T>(Dictionary<Guid, T> set, Guid id, string what) =>
        set.TryGetValue(id, out var value) ? value : throw CatalogException.NotFound(what, id);

    /// <summary>
    /// A person as read now: its position and groups as they stand, those deleted since left out.
    /// </summary>
    public PersonResponse Fresh(PersonResponse person) => person with
    {
        Position = person.Position is null ? null : Positions.GetValueOrDefault(person.Position.Id),
        Division = person.Division is null ? null : Divisions.GetValueOrDefault(person.Division.Id),
        Groups = GroupsOf(person.Groups.Select(group => group.Id)),
    };

    public AutoResponse Fresh(AutoResponse auto) => auto with
    {
        Model = auto.Model is null ? null! : AutoModels.GetValueOrDefault(auto.Model.Id)!,
        Color = auto.Color is null ? null! : AutoColors.GetValueOrDefault(auto.Color.Id)!,
        Owner = auto.Owner is null || !Persons.TryGetValue(auto.Owner.Id, out var owner) ? null : OwnerOf(owner),
        Groups = GroupsOf(auto.Groups.Select(group => group.Id)),
    };

    public static AutoPersonResponse OwnerOf(PersonResponse person) => new(person.Id, person.LastName, person.FirstName, person.Patronymic);

    public IReadOnlyCollection<GroupResponse> GroupsOf(IEnumerable<Guid> ids) =>
        ids.Select(id => Groups.GetValueOrDefault(id)).OfType<GroupResponse>().ToList();

    /// <summary>
    /// Orders by <paramref name="orderBy" /> (one of <paramref name="allowed" />) and cuts out the page;
    /// pages count from 1.
    /// </summary>
    public static PagedResponse<T> Page<T>(IEnumerable<T> items, int page, int perPage, string orderBy, string? sort,
        string[] allowed, Func<T, string, IComparable?> key)
    {
        if (page < 1 || perPage < 1 || !allowed.Contains(orderBy) || sort is not (null or SortDirection.Asc or SortDirection.Desc))
        {
            throw CatalogException.BadRequest("Invalid page, per_page, order_by or sort.");
        }

        var ordered = sort == SortDirection.Desc
            ? items.OrderByDescending(item => key(item, orderBy))
            : items.OrderBy(item => key(item, orderBy));
        var all = ordered.ToList();
        return new PagedResponse<T>(all.Skip((page - 1) * perPage).Take(perPage).ToList(), page, perPage, all.Count,
            (all.Count + perPage - 1) / perPage);
    }

    public static bool Matches(string? value, string? filter, TextMatchMode mode) => filter is null || value is not null && mode switch
    {
        TextMatchMode.Exact => string.Equals(value, filter, StringComparison.OrdinalIgnoreCase),
        TextMatchMode.Contains => value.Contains(filter, StringComparison.OrdinalIgnoreCase),
        _ => value.StartsWith(filter, StringComparison.OrdinalIgnoreCase),
    };

    /// <summary>
    /// Each match names a namespace whose data must hold the match's values; an object matches
    /// member by member, so {"a":1} matches {"a":1,"b":2}.
    /// </summary>
    public bool MatchesMetadata(string kind, Guid id, IReadOnlyCollection<MetadataMatch>? matches) => matches is null || matches.All(match =>
        Metadata.TryGetValue((kind, id.ToString("D"), match.Namespace), out var metadata) && Contains(metadata.Data, match.Match));

    private static bool Contains(JsonElement data, JsonElement match) => match.ValueKind == JsonValueKind.Object
        ? data.ValueKind == JsonValueKind.Object
          && match.EnumerateObject().All(member => data.TryGetProperty(member.Name, out var value) && Contains(value, member.Value))
        : JsonElement.DeepEquals(data, match);

    public void RemoveMetadata(string kind, Guid id)
    {
        foreach (var key in Metadata.Keys.Where(key => key.Kind == kind && key.Id == id.ToString("D")).ToList())
        {
            Metadata.Remove(key);
        }
    }

    public async Task<StoredFile> StorePhotoAsync(Guid id, IFormFile photo)
    {
        using var buffer = new MemoryStream();
        await photo.CopyToAsync(buffer);
        return Photos[id] = new StoredFile(buffer.ToArray(), photo.ContentType ?? "application/octet-stream", photo.FileName);
    }

    public IResult PhotoOf(Guid id) => Photos.TryGetValue(id, out var photo)
        ? Results.File(photo.Content, photo.ContentType, photo.FileName)
        : throw CatalogException.NotFound("Photo", id);

    public static string Url(HttpRequest request, string path) => $"{request.Scheme}://{request.Host}{request.PathBase}/api/v1/{path}";

    /// <summary>
    /// The delete route of one kind of entity (<paramref name="what" /> is also its metadata kind): the
    /// entity goes with its photo and metadata, and the listeners are told.
    /// </summary>
    public static void MapDeleteOf<T>(IEndpointRouteBuilder api, string route, string type, string what, Func<CatalogStore, Dictionary<Guid, T>> set) =>
        api.MapDelete($"/{route}/{{id:guid}}", async (CatalogStore store, Guid id) =>
        {
            if (!set(store).Remove(id))
            {
                throw CatalogException.NotFound(what, id);
            }

            store.Photos.Remove(id);
            store.RemoveMetadata(what, id);
            await store.NotifyAsync(Change(type, EntityCatalogChangeEventTypes.Deleted, id));
            return Results.NoContent();
        });

    public static EntityCatalogChangeNotification Change(string type, string @event, Guid id) => new(type, @event, id, DateTimeOffset.UtcNow);

    /// <summary>
    /// Sends the change to every listener under the hub method named after it: person + created gives
    /// PersonCreated, auto_model + updated AutoModelUpdated, metadata + deleted EntityMetadataDeleted.
    /// </summary>
    public Task NotifyAsync(EntityCatalogChangeNotification change)
    {
        var type = change.Type == EntityCatalogChangeEntityTypes.Metadata ? "entity_metadata" : change.Type;
        var method = string.Concat($"{type}_{change.Event}".Split('_').Select(word => char.ToUpperInvariant(word[0]) + word[1..]));
        return hub.Clients.All.SendAsync(method, change);
    }
}
