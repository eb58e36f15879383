/*
 * Paging and ordering options; the defaults request page 1, 20 per page, sorted by last_name
 * ascending.
 */
namespace TelreRex.EntityCatalog.SDK.Models;

public sealed record ListPersonsOptions(
    int Page = 1,
    int PerPage = 20,
    string OrderBy = "last_name",
    string Sort = "asc");
