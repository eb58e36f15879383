namespace TelreRex.EntityCatalog.SDK.Models;

/// <summary>
/// Search position request.
/// </summary>
/// <param name="Filter">
/// Filter.
/// </param>
public sealed record SearchPositionsRequest( NamedSearchFilter? Filter = null );
