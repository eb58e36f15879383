/*
 * Converts arrays of event names to and from JSON. Writing always emits an array of strings, even
 * for a null array, and drops blank names. Reading accepts a mix of plain strings and objects that
 * carry a module name, and skips anything else. It returns the names with case-insensitive
 * duplicates removed.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TelreRex.Analytics.Core.Configuration;

/// <summary>
/// Serializes <c>string[]</c>: writes a JSON array of strings;
/// reads arrays that may contain either strings or objects
/// (uses the <c>module</c> member when present).
/// </summary>
public sealed class ExternalSourceEventsJsonConverter : JsonConverter<string[]>
{
    public override void WriteJson(JsonWriter writer, string[] value, JsonSerializer serializer)
    {
        writer.WriteStartArray();
        if (value is not null)
        {
            foreach (string name in value)
            {
                // Blank or whitespace names are skipped, so ["a", " ", null] writes as ["a"].
                if (!string.IsNullOrWhiteSpace(name))
                    writer.WriteValue(name);
            }
        }

        writer.WriteEndArray();
    }

    public override string[] ReadJson(JsonReader reader, Type objectType, string[] existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
            return Array.Empty<string>();

        // Loading the whole token first moves the reader past the value, even when it is not an
        // array.
        JToken token = JToken.Load(reader);
        if (token.Type != JTokenType.Array)
            return Array.Empty<string>();

        List<string> result = new();
        foreach (JToken item in token.Children())
        {
            string? name = TryResolveEventName(item);
            if (!string.IsNullOrWhiteSpace(name))
                result.Add(name);
        }

        // Keeps the first spelling seen; ["Fire", {"module":"fire"}, {"Module":"Smoke"}, 5] reads
        // as ["Fire", "Smoke"].
        return result.Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
    }

    private static string? TryResolveEventName(JToken token)
    {
        // The lowercase "module" key wins over "Module"; numbers, arrays and other tokens resolve
        // to null and are dropped.
        return token.Type switch
        {
            JTokenType.String => token.Value<string>(),
            JTokenType.Object => token["module"]?.Value<string>() ?? token["Module"]?.Value<string>(),
            _ => null,
        };
    }
}
