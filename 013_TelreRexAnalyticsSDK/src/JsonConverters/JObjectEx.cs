using Newtonsoft.Json.Linq;

namespace TelreRex.Analytics.SDK.JsonConverters;

/// <summary>
/// Provides extensions for JSON.NET <see cref="JObject"/> type
/// </summary>
public static class JObjectEx
{
    /// <summary>
    /// Tries to get value by name, also with a lower-case first letter
    /// </summary>
    public static JToken GetObject(this JObject jObject, string name)
    {
        // Tries the exact name first, then the same name with a lowercase first letter. For
        // example, "DetectorType" also matches "detectorType". An empty name throws on name[0].
        if (jObject.TryGetValue(name, out var obj))
            return obj;

        if (jObject.TryGetValue($"{char.ToLower(name[0])}{name.Substring(1)}", out var notCaseSensitiveObj))
            return notCaseSensitiveObj;

        return null;
    }
}
