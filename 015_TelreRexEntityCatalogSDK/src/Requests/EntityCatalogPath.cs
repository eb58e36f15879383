/*
 * Builds relative request paths with an escaped query string, and formats parameter values using
 * invariant culture. Callers pass name/value pairs already turned into strings by the Format
 * helpers. BuildQuery drops any pair whose value is null, empty or whitespace, so a Format
 * overload that returns null leaves that parameter out of the path.
 */
using System.Globalization;
using System.Text;
using TelreRex.EntityCatalog.SDK.Models;

namespace TelreRex.EntityCatalog.SDK.Requests;

internal static class EntityCatalogPath
{
    public static string Build(string relativePath, params (string Name, string? Value)[] queryParameters)
    {
        // Leading slashes are stripped so the result stays relative; for example "/persons"
        // becomes "persons".
        var baseUri = relativePath.TrimStart('/');
        var query = BuildQuery(queryParameters);
        return query.Length == 0 ? baseUri : $"{baseUri}?{query}";
    }

    public static string Format(int value) => value.ToString(CultureInfo.InvariantCulture);

    public static string? Format(int? value) => value?.ToString(CultureInfo.InvariantCulture);

    /// <summary>
    /// False maps to null, so a false flag never appears in the query.
    /// </summary>
    public static string? Format(bool value) => value ? "true" : null;

    public static string? Format(Guid? value) => value?.ToString("D");

    public static string? Format(DateOnly? value) => value?.ToString("O", CultureInfo.InvariantCulture);

    public static string FormatLowerInvariant<TValue>(TValue value) where TValue : struct, Enum
    {
        return value.ToString().ToLowerInvariant();
    }

    public static string? FormatLowerInvariant<TValue>(TValue? value) where TValue : struct, Enum
    {
        return value is null ? null : value.Value.ToString().ToLowerInvariant();
    }

    private static string BuildQuery(IEnumerable<(string Name, string? Value)> parameters)
    {
        var sb = new StringBuilder();
        foreach (var (name, value) in parameters)
        {
            // Blank values are skipped; ("page","2") and ("sort",null) produce just "page=2", and
            // with no surviving pairs Build returns the bare path.
            if (string.IsNullOrWhiteSpace(value))
            {
                continue;
            }

            if (sb.Length > 0)
            {
                sb.Append('&');
            }

            sb.Append(Uri.EscapeDataString(name))
                .Append('=')
                .Append(Uri.EscapeDataString(value));
        }

        return sb.ToString();
    }
}
