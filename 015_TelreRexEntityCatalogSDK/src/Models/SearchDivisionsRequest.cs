/*
 * Division search request whose only field, the filter, defaults to null.
 */
namespace TelreRex.EntityCatalog.SDK.Models;

public sealed record SearchDivisionsRequest(
    NamedSearchFilter? Filter = null);
