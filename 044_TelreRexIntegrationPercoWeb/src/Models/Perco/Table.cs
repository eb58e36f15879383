/*
 * Record shapes for one paged JSON list of Person rows.
 */
using System.Text.Json.Serialization;

namespace TelreRex.Integrations.PercoWeb.Models.Perco;

public record Person(
    [property: JsonPropertyName("id")] uint Id,
    [property: JsonPropertyName("fio")] string Fio,
    [property: JsonPropertyName("photo")] string Photo
);

/// <summary>
/// Page, Records and Total are copied from the JSON as given, and nothing here checks them against
/// the count of Rows.
/// </summary>
public record Table(
    [property: JsonPropertyName("page")] uint Page,
    [property: JsonPropertyName("records")] uint Records,
    [property: JsonPropertyName("rows")] IReadOnlyList<Person> Rows,
    [property: JsonPropertyName("total")] uint Total
);
