/*
 * Holds sort and filter options for list requests: constant strings name the accepted sort fields
 * and directions, each with an All array for checking a value, and records carry paging defaults
 * and search filters.
 */
using System.Text.Json;

namespace TelreRex.EntityCatalog.SDK.Models;

/// <summary>
/// Parameter defaults must be compile-time constants, which the const strings allow; with no
/// arguments this asks for page 1, 20 per page, ordered by number ascending.
/// </summary>
public sealed record ListAutosOptions(int Page = 1, int PerPage = 20, string OrderBy = AutoListOrderBy.Number, string Sort = SortDirection.Asc);

public static class PersonListOrderBy
{
    public const string LastName = "last_name";
    public const string FirstName = "first_name";
    public const string CreatedAt = "created_at";
    public const string UpdatedAt = "updated_at";
    public static readonly string[] All = [LastName, FirstName, CreatedAt, UpdatedAt];
}

public static class AutoListOrderBy
{
    public const string Number = "number";
    public const string Country = "country";
    public const string CreatedAt = "created_at";
    public const string UpdatedAt = "updated_at";
    public static readonly string[] All = [Number, Country, CreatedAt, UpdatedAt];
}

public static class SortDirection
{
    public const string Asc = "asc";
    public const string Desc = "desc";
    public static readonly string[] All = [Asc, Desc];
}

public sealed record MetadataSearchFilter(IReadOnlyCollection<MetadataMatch>? Metadata = null);

public sealed record NamedSearchFilter(
    string? Name = null,
    IReadOnlyCollection<MetadataMatch>? Metadata = null,
    TextMatchMode Match = TextMatchMode.StartsWith);
