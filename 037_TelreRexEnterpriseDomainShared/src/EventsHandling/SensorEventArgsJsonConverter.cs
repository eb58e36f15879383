/*
 * Serializes sensor event args, generic over their value type, as a flat JSON object holding the
 * value's type name, the value as invariant text and a round-trip timestamp. Reading gathers
 * string and number properties into a dictionary, resolves the type name across loaded assemblies,
 * builds SensorEventArgs of that type by reflection and converts the value text back through the
 * type's TypeConverter. Write and Read must agree on the three property names.
 */
using System.Buffers;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

public class SensorEventArgsJsonConverter
    : JsonConverter<ISensorEventArgs>
{
    public override ISensorEventArgs Read(
        ref Utf8JsonReader reader             ,
        Type typeToConvert                              ,
        JsonSerializerOptions options                         )
    {
        string? propertyName = null;
        var values = new Dictionary<string, string>();
        // Stops at the first EndObject, so a nested object ends the scan early; true, false, null
        // and other tokens are skipped.
        while (reader.Read() && reader.TokenType != JsonTokenType.EndObject)
        {
            switch (reader.TokenType)
            {
                case JsonTokenType.PropertyName:
                    propertyName = reader.GetString();
                    break;
                case JsonTokenType.String:
                case JsonTokenType.Number:
                    // Numbers keep their raw UTF-8 text, e.g. 12.50 stays "12.50"; a token split
                    // across buffers is joined from its value sequence first.
                    var value = reader.TokenType == JsonTokenType.Number
                        ? Encoding.UTF8.GetString(
                            reader.HasValueSequence ? reader.ValueSequence.ToArray() : reader.ValueSpan)
                        : reader.GetString();
                    // Empty strings are dropped, so an empty Value later counts as missing; a
                    // repeated name keeps its last value.
                    if(!string.IsNullOrEmpty(propertyName) && !string.IsNullOrEmpty(value))
                        values[propertyName] = value;
                    break; }
        }

        if (!values.TryGetValue("Timestamp", out var timestamp))
        {
            throw new JsonException();
        }

        // RoundtripKind keeps the Kind written by the "o" format, so a UTC timestamp reads back as
        // UTC.
        var deserializedTimeStamp = DateTime.Parse(
            timestamp,
            CultureInfo.InvariantCulture,
            DateTimeStyles.RoundtripKind);

        if (!values.TryGetValue("$type", out var typeName))
        {
            throw new JsonException();
        }

        var valueType = ParseType(typeName);
        var genericEventArgsType =
            typeof(SensorEventArgs<>).MakeGenericType(valueType);

        if (!values.TryGetValue("Value", out var passedValue))
        {
            throw new JsonException();
        }

        // The value text is parsed with the same invariant-culture converter that Write used to
        // produce it.
        object? deserializedValue =
            TypeDescriptor.GetConverter(valueType)
                .ConvertFromInvariantString(passedValue);

        return (ISensorEventArgs)(Activator.CreateInstance(
                                      genericEventArgsType,
                                      deserializedTimeStamp,
                                      deserializedValue) ??
                                  throw new JsonException());
    }

    public override void Write(
        Utf8JsonWriter writer,
        ISensorEventArgs value,
        JsonSerializerOptions options)
    {
        // Takes the first generic argument of the runtime type as the value type; a non-generic
        // implementation throws IndexOutOfRangeException here.
        var valueType = value.GetType().GetGenericArguments()[0];

        writer.WriteStartObject();
        writer.WritePropertyName("$type");
        // Type.ToString gives the namespace-qualified name without the assembly, which is why
        // ParseType also searches every loaded assembly.
        writer.WriteStringValue(valueType.ToString());
        writer.WritePropertyName("Value");
        writer.WriteStringValue(
            TypeDescriptor.GetConverter(valueType).ConvertToInvariantString(value.Value));
        writer.WritePropertyName("Timestamp");
        writer.WriteStringValue(
            value.Timestamp.ToString("o", CultureInfo.InvariantCulture));
        writer.WriteEndObject();
    }

    private static Type ParseType(string typeName)
    {
        // Type.GetType with the resolver covers assembly-qualified names; the fallback asks each
        // loaded assembly for the plain name and takes the first hit, throwing TypeLoadException
        // if none has it.
        return Type.GetType(typeName, AssemblyResolver, null) ??
               AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t is not null) ??
               throw new TypeLoadException($"Type '{typeName}' not found.");
    }

    /// <summary>
    /// Matches loaded assemblies by simple name only, ignoring version and public key.
    /// </summary>
    private static Assembly? AssemblyResolver(AssemblyName assemblyName)
    {
        return AppDomain.CurrentDomain.GetAssemblies()
            .FirstOrDefault(
                assembly => assembly.GetName().Name == assemblyName.Name);
    }
}
