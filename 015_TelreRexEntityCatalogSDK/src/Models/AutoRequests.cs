/*
 * Immutable request records for creating, updating and searching autos and their models and
 * colors; create records require their identifying fields, while update records default every
 * field to null.
 */
namespace TelreRex.EntityCatalog.SDK.Models;

public sealed record CreateAutoRequest(
    string Number,
    string CountryCode,
    Guid? ModelId = null,
    Guid? ColorId = null,
    Guid? OwnerId = null,
    UploadFile? Photo = null,
    IReadOnlyCollection<Guid>? GroupIds = null);

public sealed record UpdateAutoRequest(
    string? Number = null,
    string? CountryCode = null,
    Guid? ModelId = null,
    Guid? ColorId = null,
    Guid? OwnerId = null,
    UploadFile? Photo = null,
    IReadOnlyCollection<Guid>? GroupIds = null);

public sealed record CreateAutoModelRequest(string Name);

public sealed record UpdateAutoModelRequest(string? Name = null);

public sealed record CreateAutoColorRequest(string Name, string Value);

public sealed record UpdateAutoColorRequest(string? Name = null, string? Value = null);

/// <summary>
/// With no arguments this asks for page 1 of 20 results ordered by "number" ascending; OrderBy and
/// Sort are plain strings, so nothing here checks their values.
/// </summary>
public sealed record SearchAutosRequest(
    AutoSearchFilter? Filter = null,
    int Page = 1,
    int PerPage = 20,
    string OrderBy = "number",
    string Sort = "asc");
