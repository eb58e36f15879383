using Newtonsoft.Json.Linq;

namespace TelreRex.Analytics.Core.Diagnostic;

/// <summary>
/// Writes diagnostic trees as JSON: each tree is a property named after it, holding its
/// properties, its nested objects (under their names) and its collections (as arrays).
/// </summary>
public static class DiagnosticJson
{
    public static JObject ToJson(this IEnumerable<IDiagnosticInfo> diagnostic)
    {
        var json = new JObject();
        foreach (var info in diagnostic)
            json[info.Name] = ToJson(info);
        return json;
    }

    private static JObject ToJson(IDiagnosticInfo info)
    {
        var json = new JObject();
        foreach (var (name, value) in info.Properties)
            json[name] = value is null ? JValue.CreateNull() : JToken.FromObject(value);
        foreach (var nested in info.NestedObjects ?? Array.Empty<IDiagnosticInfo>())
            json[nested.Name] = ToJson(nested);
        foreach (var (name, objects) in info.NestedCollections ?? Array.Empty<(string, IReadOnlyList<IDiagnosticInfo>)>())
            json[name] = new JArray(objects.Select(ToJson));
        return json;
    }
}
