/*
 * Exposes five metadata operations (list, get, upsert, merge and delete) for six entity kinds as
 * extension methods on IEntityCatalogClient. Each public method only picks a fixed route string
 * for its entity kind, turns the Guid into text with FormatId, and forwards to one of five private
 * Send helpers. The helpers check their arguments, build one metadata request object and return
 * the task from client.SendAsync, so sending and response handling happen in the client and the
 * request types rather than here. Adding an entity kind means adding five wrappers with a new
 * route string; the helpers need no change.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.EntityCatalog.SDK.Models;
using TelreRex.EntityCatalog.SDK.Requests;
using TelreRex.EntityCatalog.SDK.Requests.Metadata;

namespace TelreRex.EntityCatalog.SDK;

/// <summary>
/// Convenience entry points for per-entity metadata (<c>/metadata</c>) across all SDK-exposed
/// entity types. One family per entity (list / get / upsert / merge / delete) so callers read
/// idiomatically — <c>client.GetAutoColorMetadataAsync(id, "openapi")</c>.
/// </summary>
public static class MetadataClientExtensions
{
    /// <summary>
    /// Route segment "persons" and the id in "D" form go to SendList. The result is a read-only
    /// dictionary from string keys to metadata responses; what fills it is decided by the client
    /// and ListMetadataApiRequest, not here.
    /// </summary>
    public static Task<IReadOnlyDictionary<string, EntityMetadataResponse>> ListPersonMetadataAsync(this IEntityCatalogClient client, Guid personId, CancellationToken cancellationToken = default)
        => SendList(client, "persons", FormatId(personId), cancellationToken);

    /// <summary>
    /// The namespace is required: SendGet throws before anything is sent if it is null, empty or
    /// whitespace.
    /// </summary>
    public static Task<EntityMetadataResponse> GetPersonMetadataAsync(this IEntityCatalogClient client, Guid personId, string @namespace, CancellationToken cancellationToken = default)
        => SendGet(client, "persons", FormatId(personId), @namespace, cancellationToken);

    /// <summary>
    /// data is sent as a whole payload, while the Merge wrapper below passes a patch instead.
    /// expectedVersion defaults to null and is forwarded unchanged to the request in either case.
    /// </summary>
    public static Task<EntityMetadataResponse> UpsertPersonMetadataAsync(this IEntityCatalogClient client, Guid personId, string @namespace, JsonElement data, uint? expectedVersion = null, CancellationToken cancellationToken = default)
        => SendUpsert(client, "persons", FormatId(personId), @namespace, data, expectedVersion, cancellationToken);

    public static Task<EntityMetadataResponse> MergePersonMetadataAsync(this IEntityCatalogClient client, Guid personId, string @namespace, JsonElement patch, uint? expectedVersion = null, CancellationToken cancellationToken = default)
        => SendMerge(client, "persons", FormatId(personId), @namespace, patch, expectedVersion, cancellationToken);

    /// <summary>
    /// Returns a plain Task with no result value; the namespace check in SendDelete still applies.
    /// </summary>
    public static Task DeletePersonMetadataAsync(this IEntityCatalogClient client, Guid personId, string @namespace, CancellationToken cancellationToken = default)
        => SendDelete(client, "persons", FormatId(personId), @namespace, cancellationToken);

    /// <summary>
    /// The auto family uses the singular route "auto", unlike the plural "persons", "positions" and
    /// "divisions". A mistyped route string here would still compile and would simply target a
    /// different path.
    /// </summary>
    public static Task<IReadOnlyDictionary<string, EntityMetadataResponse>> ListAutoMetadataAsync(this IEntityCatalogClient client, Guid autoId, CancellationToken cancellationToken = default)
        => SendList(client, "auto", FormatId(autoId), cancellationToken);

    public static Task<EntityMetadataResponse> GetAutoMetadataAsync(this IEntityCatalogClient client, Guid autoId, string @namespace, CancellationToken cancellationToken = default)
        => SendGet(client, "auto", FormatId(autoId), @namespace, cancellationToken);

    public static Task<EntityMetadataResponse> UpsertAutoMetadataAsync(this IEntityCatalogClient client, Guid autoId, string @namespace, JsonElement data, uint? expectedVersion = null, CancellationToken cancellationToken = default)
        => SendUpsert(client, "auto", FormatId(autoId), @namespace, data, expectedVersion, cancellationToken);

    public static Task<EntityMetadataResponse> MergeAutoMetadataAsync(this IEntityCatalogClient client, Guid autoId, string @namespace, JsonElement patch, uint? expectedVersion = null, CancellationToken cancellationToken = default)
        => SendMerge(client, "auto", FormatId(autoId), @namespace, patch, expectedVersion, cancellationToken);

    public static Task DeleteAutoMetadataAsync(this IEntityCatalogClient client, Guid autoId, string @namespace, CancellationToken cancellationToken = default)
        => SendDelete(client, "auto", FormatId(autoId), @namespace, cancellationToken);

    /// <summary>
    /// "auto/models" holds two path segments in one string; it is passed whole to the request
    /// constructors, so any joining with the rest of the path happens there. "auto/colors" below
    /// works the same way.
    /// </summary>
    public static Task<IReadOnlyDictionary<string, EntityMetadataResponse>> ListAutoModelMetadataAsync(this IEntityCatalogClient client, Guid autoModelId, CancellationToken cancellationToken = default)
        => SendList(client, "auto/models", FormatId(autoModelId), cancellationToken);

    public static Task<EntityMetadataResponse> GetAutoModelMetadataAsync(this IEntityCatalogClient client, Guid autoModelId, string @namespace, CancellationToken cancellationToken = default)
        => SendGet(client, "auto/models", FormatId(autoModelId), @namespace, cancellationToken);

    public static Task<EntityMetadataResponse> UpsertAutoModelMetadataAsync(this IEntityCatalogClient client, Guid autoModelId, string @namespace, JsonElement data, uint? expectedVersion = null, CancellationToken cancellationToken = default)
        => SendUpsert(client, "auto/models", FormatId(autoModelId), @namespace, data, expectedVersion, cancellationToken);

    public static Task<EntityMetadataResponse> MergeAutoModelMetadataAsync(this IEntityCatalogClient client, Guid autoModelId, string @namespace, JsonElement patch, uint? expectedVersion = null, CancellationToken cancellationToken = default)
        => SendMerge(client, "auto/models", FormatId(autoModelId), @namespace, patch, expectedVersion, cancellationToken);

    public static Task DeleteAutoModelMetadataAsync(this IEntityCatalogClient client, Guid autoModelId, string @namespace, CancellationToken cancellationToken = default)
        => SendDelete(client, "auto/models", FormatId(autoModelId), @namespace, cancellationToken);

    public static Task<IReadOnlyDictionary<string, EntityMetadataResponse>> ListAutoColorMetadataAsync(this IEntityCatalogClient client, Guid autoColorId, CancellationToken cancellationToken = default)
        => SendList(client, "auto/colors", FormatId(autoColorId), cancellationToken);

    public static Task<EntityMetadataResponse> GetAutoColorMetadataAsync(this IEntityCatalogClient client, Guid autoColorId, string @namespace, CancellationToken cancellationToken = default)
        => SendGet(client, "auto/colors", FormatId(autoColorId), @namespace, cancellationToken);

    public static Task<EntityMetadataResponse> UpsertAutoColorMetadataAsync(this IEntityCatalogClient client, Guid autoColorId, string @namespace, JsonElement data, uint? expectedVersion = null, CancellationToken cancellationToken = default)
        => SendUpsert(client, "auto/colors", FormatId(autoColorId), @namespace, data, expectedVersion, cancellationToken);

    public static Task<EntityMetadataResponse> MergeAutoColorMetadataAsync(this IEntityCatalogClient client, Guid autoColorId, string @namespace, JsonElement patch, uint? expectedVersion = null, CancellationToken cancellationToken = default)
        => SendMerge(client, "auto/colors", FormatId(autoColorId), @namespace, patch, expectedVersion, cancellationToken);

    public static Task DeleteAutoColorMetadataAsync(this IEntityCatalogClient client, Guid autoColorId, string @namespace, CancellationToken cancellationToken = default)
        => SendDelete(client, "auto/colors", FormatId(autoColorId), @namespace, cancellationToken);

    public static Task<IReadOnlyDictionary<string, EntityMetadataResponse>> ListPositionMetadataAsync(this IEntityCatalogClient client, Guid positionId, CancellationToken cancellationToken = default)
        => SendList(client, "positions", FormatId(positionId), cancellationToken);

    public static Task<EntityMetadataResponse> GetPositionMetadataAsync(this IEntityCatalogClient client, Guid positionId, string @namespace, CancellationToken cancellationToken = default)
        => SendGet(client, "positions", FormatId(positionId), @namespace, cancellationToken);

    public static Task<EntityMetadataResponse> UpsertPositionMetadataAsync(this IEntityCatalogClient client, Guid positionId, string @namespace, JsonElement data, uint? expectedVersion = null, CancellationToken cancellationToken = default)
        => SendUpsert(client, "positions", FormatId(positionId), @namespace, data, expectedVersion, cancellationToken);

    public static Task<EntityMetadataResponse> MergePositionMetadataAsync(this IEntityCatalogClient client, Guid positionId, string @namespace, JsonElement patch, uint? expectedVersion = null, CancellationToken cancellationToken = default)
        => SendMerge(client, "positions", FormatId(positionId), @namespace, patch, expectedVersion, cancellationToken);

    public static Task DeletePositionMetadataAsync(this IEntityCatalogClient client, Guid positionId, string @namespace, CancellationToken cancellationToken = default)
        => SendDelete(client, "positions", FormatId(positionId), @namespace, cancellationToken);

    public static Task<IReadOnlyDictionary<string, EntityMetadataResponse>> ListDivisionMetadataAsync(this IEntityCatalogClient client, Guid divisionId, CancellationToken cancellationToken = default)
        => SendList(client, "divisions", FormatId(divisionId), cancellationToken);

    public static Task<EntityMetadataResponse> GetDivisionMetadataAsync(this IEntityCatalogClient client, Guid divisionId, string @namespace, CancellationToken cancellationToken = default)
        => SendGet(client, "divisions", FormatId(divisionId), @namespace, cancellationToken);

    public static Task<EntityMetadataResponse> UpsertDivisionMetadataAsync(this IEntityCatalogClient client, Guid divisionId, string @namespace, JsonElement data, uint? expectedVersion = null, CancellationToken cancellationToken = default)
        => SendUpsert(client, "divisions", FormatId(divisionId), @namespace, data, expectedVersion, cancellationToken);

    public static Task<EntityMetadataResponse> MergeDivisionMetadataAsync(this IEntityCatalogClient client, Guid divisionId, string @namespace, JsonElement patch, uint? expectedVersion = null, CancellationToken cancellationToken = default)
        => SendMerge(client, "divisions", FormatId(divisionId), @namespace, patch, expectedVersion, cancellationToken);

    public static Task DeleteDivisionMetadataAsync(this IEntityCatalogClient client, Guid divisionId, string @namespace, CancellationToken cancellationToken = default)
        => SendDelete(client, "divisions", FormatId(divisionId), @namespace, cancellationToken);

    /// <summary>
    /// Shared by all six List wrappers. It takes no namespace, so the client is the only argument
    /// it checks.
    /// </summary>
    private static Task<IReadOnlyDictionary<string, EntityMetadataResponse>> SendList(IEntityCatalogClient client, string route, string id, CancellationToken cancellationToken)
    {
        // These helpers are not async, so the check runs synchronously: a null client throws at
        // the call site instead of surfacing as a faulted task.
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new ListMetadataApiRequest(route, id), cancellationToken);
    }

    private static Task<EntityMetadataResponse> SendGet(IEntityCatalogClient client, string route, string id, string @namespace, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(client);
        // ThrowIfNullOrWhiteSpace throws ArgumentNullException for null and ArgumentException for
        // "" or "   ", so a blank namespace never reaches the request. The same check repeats in
        // the upsert, merge and delete helpers.
        ArgumentException.ThrowIfNullOrWhiteSpace(@namespace);
        return client.SendAsync(new GetMetadataApiRequest(route, id, @namespace), cancellationToken);
    }

    private static Task<EntityMetadataResponse> SendUpsert(IEntityCatalogClient client, string route, string id, string @namespace, JsonElement data, uint? expectedVersion, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(client);
        ArgumentException.ThrowIfNullOrWhiteSpace(@namespace);
        // data is a JsonElement struct, so it can't be null, and its ValueKind is not checked
        // here. A default JsonElement is therefore passed on to the request as it is.
        return client.SendAsync(new UpsertMetadataApiRequest(route, id, @namespace, data, expectedVersion), cancellationToken);
    }

    private static Task<EntityMetadataResponse> SendMerge(IEntityCatalogClient client, string route, string id, string @namespace, JsonElement patch, uint? expectedVersion, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(client);
        ArgumentException.ThrowIfNullOrWhiteSpace(@namespace);
        // Same checks as SendUpsert. The only difference is the request type,
        // MergeMetadataApiRequest, which receives the patch element and expectedVersion unchanged.
        return client.SendAsync(new MergeMetadataApiRequest(route, id, @namespace, patch, expectedVersion), cancellationToken);
    }

    private static Task SendDelete(IEntityCatalogClient client, string route, string id, string @namespace, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(client);
        ArgumentException.ThrowIfNullOrWhiteSpace(@namespace);
        // Returns the non-generic task from SendAsync, so callers only learn of success or
        // failure, with no response body.
        return client.SendAsync(new DeleteMetadataApiRequest(route, id, @namespace), cancellationToken);
    }

    /// <summary>
    /// The "D" format writes 32 lowercase hex digits in five hyphen-separated groups of 8, 4, 4, 4
    /// and 12, which is 36 characters in all. Every wrapper therefore sends ids in one fixed
    /// textual form, whatever the current culture.
    /// </summary>
    private static string FormatId(Guid id) => id.ToString("D");
}
