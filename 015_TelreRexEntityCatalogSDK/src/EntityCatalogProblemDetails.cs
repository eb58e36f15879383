using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelreRex.EntityCatalog.SDK;

/// <summary>
/// The concrete shape of the entity-catalog service's error responses: the standard problem
/// fields plus any additional members, collected in <see cref="Extensions"/>.
/// </summary>
public sealed class EntityCatalogProblemDetails
{
    public string? Type { get; init; }

    public string? Title { get; init; }

    public int? Status { get; init; }

    public string? Detail { get; init; }

    public string? Instance { get; init; }

    /// <summary>
    /// Every JSON member not bound to the five standard fields lands here. The dictionary is null
    /// when the body has no extra members.
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Extensions { get; init; }

    /// <summary>Best-effort read of a string-valued problem extension (e.g.
    /// <c>userFriendlyMessage</c>, <c>debugMessage</c>); null when absent or non-string.</summary>
    public string? GetStringExtension(string name)
        => Extensions != null && Extensions.TryGetValue(name, out var value) && value.ValueKind == JsonValueKind.String
            ? value.GetString()
            : null;
}
