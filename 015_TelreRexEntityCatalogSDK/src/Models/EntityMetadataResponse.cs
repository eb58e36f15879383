/*
 * Describes one metadata entry; Data stays an unparsed JsonElement for the caller to interpret.
 */
using System.Text.Json;

namespace TelreRex.EntityCatalog.SDK.Models;

public sealed record EntityMetadataResponse(
    string Kind,
    string Id,
    string Namespace,
    JsonElement Data,
    DateTimeOffset UpdatedAtUtc,
    uint Version);
