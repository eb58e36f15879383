/*
 * Immutable records holding person-search criteria; every criterion defaults to null except Match,
 * which defaults to StartsWith.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace TelreRex.EntityCatalog.SDK.Models;

public sealed record PersonSearchFilter(DateTimeOffset? UpdatedFromUtc = null,
    IReadOnlyCollection<MetadataMatch>? Metadata = null,
    string? LastName = null,
    string? FirstName = null,
    string? Patronymic = null,
    TextMatchMode Match = TextMatchMode.StartsWith);

/// <summary>
/// Pairs a namespace string with a raw JSON value to match.
/// </summary>
public sealed record MetadataMatch(string Namespace, JsonElement Match);
