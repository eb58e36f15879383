/*
 * Converts a DivisionChangeSet to and from JSON. The name treats a missing key and a null alike.
 * Type and parent_id instead set a changed flag whenever their key is present, so an explicit null
 * differs from an absent key. Write emits name only when it is non-null. It emits type and
 * parent_id, including as null, whenever their flag is set.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using TelreRex.EntityCatalog.SDK.Models;

namespace TelreRex.EntityCatalog.SDK.Serialization;

public sealed class DivisionChangeSetJsonConverter : JsonConverter<DivisionChangeSet>
{
    public override DivisionChangeSet Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        using var document = JsonDocument.ParseValue(ref reader);
        var root = document.RootElement;

        var typeChanged = root.TryGetProperty("type", out var typeElement);
        var type = typeChanged && typeElement.ValueKind != JsonValueKind.Null
            ? JsonSerializer.Deserialize<DivisionTypeResponse>(typeElement, options)
            : null;

        // {"parent_id":null} yields ParentChanged true with ParentId null, while a missing key
        // yields false with null.
        var parentChanged = root.TryGetProperty("parent_id", out var parentElement);
        var parentId = parentChanged && parentElement.ValueKind != JsonValueKind.Null
            ? JsonSerializer.Deserialize<Guid?>(parentElement, options)
            : null;

        return new DivisionChangeSet(
            Name: Read<string?>(root, "name", options),
            Type: type,
            ParentId: parentId)
        {
            TypeChanged = typeChanged,
            ParentChanged = parentChanged
        };
    }

    public override void Write(Utf8JsonWriter writer, DivisionChangeSet value, JsonSerializerOptions options)
    {
        writer.WriteStartObject();
        WriteIfNotNull(writer, "name", value.Name, options);
        if (value.TypeChanged)
        {
            writer.WritePropertyName("type");
            JsonSerializer.Serialize(writer, value.Type, options);
        }

        if (value.ParentChanged)
        {
            // With the flag set, a null ParentId is written as JSON null, so Read of the output
            // sets ParentChanged again.
            writer.WritePropertyName("parent_id");
            JsonSerializer.Serialize(writer, value.ParentId, options);
        }

        writer.WriteEndObject();
    }

    private static T? Read<T>(JsonElement root, string name, JsonSerializerOptions options)
    {
        // A missing key or a JSON null returns default(T).
        if (!root.TryGetProperty(name, out var element) || element.ValueKind == JsonValueKind.Null)
        {
            return default;
        }

        return JsonSerializer.Deserialize<T>(element.GetRawText(), options);
    }

    private static void WriteIfNotNull<T>(Utf8JsonWriter writer, string name, T? value, JsonSerializerOptions options)
    {
        // A null name is left out entirely rather than written as JSON null.
        if (value is null)
        {
            return;
        }

        writer.WritePropertyName(name);
        JsonSerializer.Serialize(writer, value, options);
    }
}
