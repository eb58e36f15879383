/*
 * Paged, ordered person search: defaults to page 1, 20 per page, last_name ascending.
 */
namespace TelreRex.EntityCatalog.SDK.Models;

public sealed record SearchPersonsRequest(PersonSearchFilter? Filter = null,
    int Page = 1,
    int PerPage = 20,
    string OrderBy = "last_name",
    string Sort = "asc");
