/*
 * Declares immutable records for auto search filters, model and color search requests, and auto
 * responses with nested country, model, color, owner and group data.
 */
namespace TelreRex.EntityCatalog.SDK.Models;

/// <summary>
/// Every criterion defaults to null except Match, which defaults to StartsWith.
/// </summary>
public sealed record AutoSearchFilter(
    DateTimeOffset? UpdatedFromUtc = null,
    IReadOnlyCollection<MetadataMatch>? Metadata = null,
    string? Number = null,
    TextMatchMode Match = TextMatchMode.StartsWith,
    IReadOnlyCollection<string>? CountryCodes = null);

public sealed record SearchAutoModelsRequest(
    MetadataSearchFilter? Filter = null);

public sealed record SearchAutoColorsRequest(
    MetadataSearchFilter? Filter = null);

public sealed record AutoResponse(
    Guid Id,
    string Number,
    CountryResponse Country,
    AutoModelResponse Model,
    AutoColorResponse Color,
    AutoPersonResponse? Owner,
    string? PhotoContentType,
    int? PhotoSizeInBytes,
    string? PhotoDownloadUrl,
    DateTimeOffset CreatedAtUtc,
    DateTimeOffset UpdatedAtUtc)
{
    /// <summary>
    /// Groups is outside the positional constructor, so it is set by object initializer and
    /// otherwise starts empty rather than null.
    /// </summary>
    public IReadOnlyCollection<GroupResponse> Groups { get; init; } = [];
}

public sealed record AutoModelResponse(Guid Id, string Name);

public sealed record AutoColorResponse(Guid Id, string Name, string Value);
