/*
 * Requests to list, read, replace, merge and delete an entity's metadata, addressed by route, id
 * and namespace. The id and namespace are escaped, while the route is inserted as given. Replace
 * (PUT) and merge (PATCH) send a JsonElement body. When an expected version is supplied, they also
 * attach it to the body's headers as a quoted If-Match value, so the server can compare it against
 * the stored version.
 */
using System.Net.Http;
using System.Text.Json;
using TelreRex.EntityCatalog.SDK.Models;

namespace TelreRex.EntityCatalog.SDK.Requests.Metadata;

/// <summary>
/// The response is a read-only dictionary of metadata responses keyed by string.
/// </summary>
public sealed class ListMetadataApiRequest(
    string entityRoute,
    string entityId)
    : RequestBase<IReadOnlyDictionary<string, EntityMetadataResponse>>(
        HttpMethod.Get,
        $"{entityRoute}/{Uri.EscapeDataString(entityId)}/metadata");

public sealed class GetMetadataApiRequest(
    string entityRoute,
    string entityId,
    string @namespace)
    : RequestBase<EntityMetadataResponse>(
        HttpMethod.Get,
        $"{entityRoute}/{Uri.EscapeDataString(entityId)}/metadata/{Uri.EscapeDataString(@namespace)}");

public sealed class UpsertMetadataApiRequest(
    string entityRoute,
    string entityId,
    string @namespace,
    JsonElement value,
    uint? expectedVersion)
    : JsonRequest<JsonElement, EntityMetadataResponse>(
        HttpMethod.Put,
        $"{entityRoute}/{Uri.EscapeDataString(entityId)}/metadata/{Uri.EscapeDataString(@namespace)}",
        value)
{
    public uint? ExpectedVersion { get; } = expectedVersion;

    public override global::System.Net.Http.HttpContent? ToHttpContent(global::System.Text.Json.JsonSerializerOptions jsonOptions)
    {
        // The base always builds JSON content here, so the header is attached whenever a version
        // is given.
        var content = base.ToHttpContent(jsonOptions);
        if (content is not null && ExpectedVersion is { } version)
        {
            // A version of 7 produces the header value "7" including the double quotes.
            content.Headers.TryAddWithoutValidation("If-Match", $"\"{version}\"");
        }

        return content;
    }
}

public sealed class MergeMetadataApiRequest(
    string entityRoute,
    string entityId,
    string @namespace,
    JsonElement value,
    uint? expectedVersion)
    : JsonRequest<JsonElement, EntityMetadataResponse>(
        HttpMethod.Patch,
        $"{entityRoute}/{Uri.EscapeDataString(entityId)}/metadata/{Uri.EscapeDataString(@namespace)}",
        value)
{
    public uint? ExpectedVersion { get; } = expectedVersion;

    public override global::System.Net.Http.HttpContent? ToHttpContent(global::System.Text.Json.JsonSerializerOptions jsonOptions)
    {
        var content = base.ToHttpContent(jsonOptions);
        if (content is not null && ExpectedVersion is { } version)
        {
            // Same header rule as the upsert request: version 3 gives If-Match "3" in quotes, and
            // with no version no header is added.
            content.Headers.TryAddWithoutValidation("If-Match", $"\"{version}\"");
        }

        return content;
    }
}

/// <summary>
/// Delete sends no body and expects no typed response, so it derives from the non-generic base.
/// </summary>
public sealed class DeleteMetadataApiRequest(
    string entityRoute,
    string entityId,
    string @namespace)
    : RequestBase(
        HttpMethod.Delete,
        $"{entityRoute}/{Uri.EscapeDataString(entityId)}/metadata/{Uri.EscapeDataString(@namespace)}");
