/*
 * Builds the JSON options the client deserializes with, on General defaults where property names
 * match case-sensitively. It adds a string converter with a code-page fallback, camera status
 * aliases and string enums. EnumAliasConverter supports reading only.
 */
using System.Buffers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using TelreRex.UnifiedVideoApiClient.Types;

namespace TelreRex.UnifiedVideoApiClient.JsonConverters;


public static class DefaultSerializeOptions
{
    public static JsonSerializerOptions Create()
    {
        JsonSerializerOptions options = new(JsonSerializerDefaults.General);
        // The first converter whose CanConvert matches wins, so CameraStatus uses its alias table
        // rather than JsonStringEnumConverter.
        options.Converters.Add(new NonUtfStringConverter());
        options.Converters.Add(new CameraStatusConverter());
        options.Converters.Add(new JsonStringEnumConverter());
        return options;
    }
}

public abstract class EnumAliasConverter<TType>: JsonConverter<TType> where TType : Enum
{
    protected abstract IReadOnlyDictionary<string, TType> Mapping { get; }

    public sealed override TType Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var rawStr = reader.GetString();
        // A JSON null and an unknown alias both yield default(TType), the zero value, instead of
        // an error.
        if (rawStr is null) return default(TType);
        if (Mapping.TryGetValue(rawStr, out var enumValue))
        {
            return enumValue;
        }
        return default(TType);
    }

    public sealed override void  Write(Utf8JsonWriter writer, TType value, JsonSerializerOptions options)
    {
        throw new NotSupportedException();
    }
} 

public class CameraStatusConverter: EnumAliasConverter<CameraStatus>
{
    /// <summary>
    /// The lookup uses the default case-sensitive comparer, so "Working" falls back to
    /// default(CameraStatus).
    /// </summary>
    protected override IReadOnlyDictionary<string, CameraStatus> Mapping { get; } = new Dictionary<string, CameraStatus>
    {
        ["working"] = CameraStatus.Working,
        ["signal_lost"] = CameraStatus.SignalLost,
    };


} 
