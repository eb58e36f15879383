// Stand-in for the entity catalog service: reads the multipart forms that create and change persons
// and vehicles. A part that is sent empty clears its field.
using System.Text.Json;

namespace EntityCatalogService;

public sealed class FormFields(IFormCollection form)
{
    public static async Task<FormFields> ReadAsync(HttpRequest request) => new(await request.ReadFormAsync());

    public bool Has(string name) => form.ContainsKey(name);

    public string? this[string name] => form.TryGetValue(name, out var value) ? value.ToString() : null;

    public IFormFile? File(string name) => form.Files[name];

    public string Required(string name) =>
        string.IsNullOrWhiteSpace(this[name]) ? throw CatalogException.BadRequest($"'{name}' is required.") : this[name]!;

    public Guid? Id(string name) => string.IsNullOrEmpty(this[name])
        ? null
        : Guid.TryParse(this[name], out var id) ? id : throw CatalogException.BadRequest($"'{name}' is not an id.");

    public DateOnly? Date(string name) => string.IsNullOrEmpty(this[name])
        ? null
        : DateOnly.TryParseExact(this[name], "yyyy-MM-dd", out var date) ? date : throw CatalogException.BadRequest($"'{name}' is not a date.");

    public TEnum? Enum<TEnum>(string name) where TEnum : struct, System.Enum => string.IsNullOrEmpty(this[name])
        ? null
        : System.Enum.TryParse<TEnum>(this[name], true, out var value) ? value : throw CatalogException.BadRequest($"'{name}' is not valid.");

    public IReadOnlyCollection<Guid>? Ids(string name) => string.IsNullOrEmpty(this[name]) ? null : JsonSerializer.Deserialize<Guid[]>(this[name]!);
}
