// Stand-in for the entity catalog service: the metadata routes. Each entity keeps one JSON document per
// namespace with a version that every write raises; If-Match "n" makes a write apply only at version n.
using System.Text.Json;
using System.Text.Json.Nodes;
using TelreRex.EntityCatalog.SDK.Models;
using static TelreRex.EntityCatalog.SDK.Models.EntityCatalogChangeEntityTypes;
using static TelreRex.EntityCatalog.SDK.Models.EntityCatalogChangeEventTypes;

namespace EntityCatalogService;

public static class MetadataEndpoints
{
    /// <summary>
    /// Route of each entity kind that carries metadata, and whether an entity of that kind exists.
    /// </summary>
    private static readonly (string Route, string Kind, Func<CatalogStore, Guid, bool> Exists)[] Kinds =
    [
        ("persons", EntityCatalogMetadataKinds.Person, (store, id) => store.Persons.ContainsKey(id)),
        ("auto", EntityCatalogMetadataKinds.Auto, (store, id) => store.Autos.ContainsKey(id)),
        ("auto/models", EntityCatalogMetadataKinds.AutoModel, (store, id) => store.AutoModels.ContainsKey(id)),
        ("auto/colors", EntityCatalogMetadataKinds.AutoColor, (store, id) => store.AutoColors.ContainsKey(id)),
        ("positions", EntityCatalogMetadataKinds.Position, (store, id) => store.Positions.ContainsKey(id)),
        ("divisions", EntityCatalogMetadataKinds.Division, (store, id) => store.Divisions.ContainsKey(id)),
    ];

    public static void MapMetadata(this IEndpointRouteBuilder api)
    {
        foreach (var (route, kind, exists) in Kinds)
        {
            (string, string, string) Key(CatalogStore store, Guid id, string @namespace) =>
                exists(store, id) ? (kind, id.ToString("D"), @namespace) : throw CatalogException.NotFound(kind, id);

            api.MapGet($"/{route}/{{id:guid}}/metadata", (CatalogStore store, Guid id) =>
            {
                Key(store, id, string.Empty);
                return store.Metadata.Values.Where(metadata => metadata.Kind == kind && metadata.Id == id.ToString("D"))
                    .ToDictionary(metadata => metadata.Namespace);
            });
            api.MapGet($"/{route}/{{id:guid}}/metadata/{{ns}}", (CatalogStore store, Guid id, string ns) =>
                store.Metadata.TryGetValue(Key(store, id, ns), out var metadata) ? metadata : throw CatalogException.NotFound("Metadata", ns));
            api.MapPut($"/{route}/{{id:guid}}/metadata/{{ns}}", (CatalogStore store, HttpRequest http, Guid id, string ns, JsonElement data) =>
                WriteAsync(store, http, Key(store, id, ns), id, _ => data));
            api.MapPatch($"/{route}/{{id:guid}}/metadata/{{ns}}", (CatalogStore store, HttpRequest http, Guid id, string ns, JsonElement patch) =>
                WriteAsync(store, http, Key(store, id, ns), id, stored => stored is { } old
                    ? JsonSerializer.SerializeToElement(Merge(JsonNode.Parse(old.GetRawText()), JsonNode.Parse(patch.GetRawText())))
                    : throw CatalogException.NotFound("Metadata", ns)));
            api.MapDelete($"/{route}/{{id:guid}}/metadata/{{ns}}", async (CatalogStore store, Guid id, string ns) =>
            {
                var key = Key(store, id, ns);
                var metadata = store.Metadata.GetValueOrDefault(key) ?? throw CatalogException.NotFound("Metadata", ns);
                store.Metadata.Remove(key);
                await store.NotifyAsync(CatalogStore.Change(EntityCatalogChangeEntityTypes.Metadata, Deleted, id) with
                {
                    MetadataDeletion = new EntityMetadataDeletion(kind, ns, metadata.Data, metadata.Version)
                });
                return Results.NoContent();
            });
        }
    }

    private static async Task<EntityMetadataResponse> WriteAsync(CatalogStore store, HttpRequest http,
        (string Kind, string Id, string Namespace) key, Guid id, Func<JsonElement?, JsonElement> write)
    {
        var stored = store.Metadata.GetValueOrDefault(key);
        var ifMatch = http.Headers.IfMatch.ToString();
        if (ifMatch.Length > 0 && (stored is null || ifMatch != "*" && ifMatch != $"\"{stored.Version}\""))
        {
            throw new CatalogException(StatusCodes.Status412PreconditionFailed,
                $"Metadata '{key.Namespace}' is at version {stored?.Version ?? 0}, not {ifMatch}.");
        }

        var metadata = new EntityMetadataResponse(key.Kind, key.Id, key.Namespace, write(stored?.Data), DateTimeOffset.UtcNow,
            (stored?.Version ?? 0) + 1);
        store.Metadata[key] = metadata;
        await store.NotifyAsync(CatalogStore.Change(EntityCatalogChangeEntityTypes.Metadata, Upserted, id) with
        {
            Metadata = new EntityMetadataChange(key.Kind, key.Namespace, metadata.Data, metadata.Version)
        });
        return metadata;
    }

    /// <summary>
    /// JSON merge patch: objects merge member by member, a null member removes it, anything else
    /// replaces the stored value.
    /// </summary>
    private static JsonNode? Merge(JsonNode? target, JsonNode? patch)
    {
        if (patch is not JsonObject patchObject)
        {
            return patch;
        }

        var result = target as JsonObject ?? new JsonObject();
        foreach (var (name, value) in patchObject.ToList())
        {
            if (value is null)
            {
                result.Remove(name);
            }
            else
            {
                var merged = Merge(result[name], value);
                result.Remove(name);
                patchObject.Remove(name);
                result[name] = merged;
            }
        }

        return result;
    }
}
