using System;
using System.Linq;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK.JsonConverters;

/// <summary>
/// Custom Newtonsoft.Json converter.
/// Base class to handle string to any enum conversions with a fallback.
/// Inherits from JsonConverter and implements its abstract methods.
/// </summary>
public abstract class StringToEnumWithFallbackConverter<TEnum> : JsonConverter where TEnum : Enum
{
    protected abstract TEnum FallbackValue { get; }

    public override bool CanConvert(Type type) => type.IsEnum;

    public override object ReadJson(JsonReader reader, Type enumType, object? existingValue, JsonSerializer serializer)
    {
        var names = Enum.GetNames(enumType);

        // Null, float, boolean and other tokens fall back, as do empty strings.
        switch (reader.TokenType)
        {
            case JsonToken.String:
                var value = reader.Value?.ToString();
                if (!string.IsNullOrEmpty(value))
                {
                    var match = GetLegacyMatch(value, names);
                    if (match != null) return Enum.Parse(enumType, match);
                }
                break;

            case JsonToken.Integer:
                var intValue = Convert.ToInt32(reader.Value);
                // The cast needs an int-backed enum; undefined numbers fall back, and numbers
                // beyond int range make Convert.ToInt32 throw.
                if (((int[])Enum.GetValues(enumType)).Contains(intValue))
                    return Enum.Parse(enumType, intValue.ToString());
                break;
        }

        // A fallback whose text matches no name resolves to the first declared name.
        var fallbackName = GetLegacyMatch(FallbackValue.ToString(), names) ?? names.First();
        return Enum.Parse(enumType, fallbackName);
    }

    /// <summary>
    /// Undefined values are written as digits, since their ToString returns the number.
    /// </summary>
    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer) =>
        writer.WriteValue(value?.ToString());

    /// <summary>
    /// Retrieves the first name from the provided names that matches
    /// the provided value, ignoring case.
    /// </summary>
    private static string? GetLegacyMatch(string value, string[] names) =>
        names.FirstOrDefault(name => string.Equals(name, value, StringComparison.OrdinalIgnoreCase));
}
