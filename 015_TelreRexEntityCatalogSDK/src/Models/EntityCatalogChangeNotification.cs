/*
 * Defines the string codes for catalog change notifications and the record that carries one
 * change. A notification pairs an entity kind from EntityCatalogChangeEntityTypes with an event
 * from EntityCatalogChangeEventTypes, plus the row id and the time it happened. Its payload and
 * change-set properties default to null, so a sender sets only the ones that apply.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TelreRex.EntityCatalog.SDK.Models;

public static class EntityCatalogChangeEntityTypes
{
    public const string Person = "person";
    public const string Auto = "auto";
    public const string Group = "group";
    public const string AutoModel = "auto_model";
    public const string AutoColor = "auto_color";
    public const string Position = "position";
    public const string Division = "division";
    public const string Metadata = "metadata";

    /// <summary>
    /// All holds the eight entity-kind constants above, so a new kind has to be added here as well
    /// to appear in it.
    /// </summary>
    public static IReadOnlyCollection<string> All { get; } =
    [
        Person,
        Auto,
        Group,
        AutoModel,
        AutoColor,
        Position,
        Division,
        Metadata
    ];
}

public static class EntityCatalogChangeEventTypes
{
    public const string Created = "created";
    public const string Updated = "updated";
    public const string Deleted = "deleted";
    public const string Upserted = "upserted";

    /// <summary>
    /// All holds the four event constants, so it must be kept in step with them.
    /// </summary>
    public static IReadOnlyCollection<string> All { get; } =
    [
        Created,
        Updated,
        Deleted,
        Upserted
    ];
}

/// <summary>
/// Notification about a changed entity row.
/// </summary>
public sealed record EntityCatalogChangeNotification(
    string Type,
    string Event,
    Guid Id,
    DateTimeOffset OccurredAtUtc,
    PersonResponse Person = null,
    AutoResponse Auto = null,
    GroupResponse Group = null,
    AutoModelResponse AutoModel = null,
    AutoColorResponse AutoColor = null,
    PositionResponse Position = null,
    DivisionResponse Division = null,
    EntityMetadataChange Metadata = null,
    EntityMetadataDeletion MetadataDeletion = null,
    PersonChangeSet PersonChanges = null,
    AutoChangeSet AutoChanges = null,
    GroupChangeSet GroupChanges = null,
    AutoModelChangeSet AutoModelChanges = null,
    AutoColorChangeSet AutoColorChanges = null,
    PositionChangeSet PositionChanges = null,
    DivisionChangeSet DivisionChanges = null
)
{
    /// <summary>
    /// JsonIgnore keeps EventName out of the JSON, since it is rebuilt from Type and Event each
    /// time; for example, "auto_model" and "deleted" give "auto_model.deleted".
    /// </summary>
    [JsonIgnore]
    public string EventName => $"{Type}.{Event}";
}
