/*
 * Holds one page of items with its page number, page size, and total item and page counts.
 */
using System.Text.Json.Serialization;

namespace TelreRex.EntityCatalog.SDK.Models;

public sealed record PagedResponse<TItem>(
    IReadOnlyCollection<TItem> Items,
    int Page,
    int PerPage,
    int TotalItems,
    int TotalPages);
