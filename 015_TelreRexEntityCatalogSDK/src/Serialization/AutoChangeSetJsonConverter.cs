/*
 * Converts an AutoChangeSet to and from a JSON object with snake_case keys. Most fields treat a
 * missing key and an explicit null the same way. Model and color also record whether their key was
 * present at all, so a present null can be told apart from an absent key. Write mirrors this:
 * plain fields are written only when non-null. Model and color are written, possibly as null,
 * whenever their changed flag is set.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using TelreRex.EntityCatalog.SDK.Models;

namespace TelreRex.EntityCatalog.SDK.Serialization;

public sealed class AutoChangeSetJsonConverter : JsonConverter<AutoChangeSet>
{
    public override AutoChangeSet Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Parsing the value into a document allows keys to be looked up by name in any order;
        // everything is deserialized before the document is disposed.
        using var document = JsonDocument.ParseValue(ref reader);
        var root = document.RootElement;

        // Any presence of the key marks the model as changed: {"model":null} gives ModelChanged
        // true and Model null, while {} gives false and null.
        var modelChanged = root.TryGetProperty("model", out var modelElement);
        AutoModelResponse? model = modelChanged && modelElement.ValueKind != JsonValueKind.Null
            ? JsonSerializer.Deserialize<AutoModelResponse>(modelElement, options)
            : null;

        var colorChanged = root.TryGetProperty("color", out var colorElement);
        AutoColorResponse? color = colorChanged && colorElement.ValueKind != JsonValueKind.Null
            ? JsonSerializer.Deserialize<AutoColorResponse>(colorElement, options)
            : null;

        return new AutoChangeSet(
            Number: Read<string?>(root, "number", options),
            Country: Read<CountryResponse?>(root, "country", options),
            Model: model,
            Color: color,
            Owner: Read<AutoPersonResponse?>(root, "owner", options),
            PhotoContentType: Read<string?>(root, "photo_content_type", options),
            PhotoSizeInBytes: Read<int?>(root, "photo_size_in_bytes", options),
            PhotoDownloadUrl: Read<string?>(root, "photo_download_url", options),
            GroupIds: Read<IReadOnlyCollection<Guid>?>(root, "group_ids", options))
        {
            ModelChanged = modelChanged,
            ColorChanged = colorChanged
        };
    }

    public override void Write(Utf8JsonWriter writer, AutoChangeSet value, JsonSerializerOptions options)
    {
        writer.WriteStartObject();
        WriteIfNotNull(writer, "number", value.Number, options);
        WriteIfNotNull(writer, "country", value.Country, options);
        // When the flag is set, a null Model is written as JSON null, so a Read of the output sets
        // ModelChanged again.
        if (value.ModelChanged)
        {
            writer.WritePropertyName("model");
            JsonSerializer.Serialize(writer, value.Model, options);
        }

        if (value.ColorChanged)
        {
            writer.WritePropertyName("color");
            JsonSerializer.Serialize(writer, value.Color, options);
        }

        WriteIfNotNull(writer, "owner", value.Owner, options);
        WriteIfNotNull(writer, "photo_content_type", value.PhotoContentType, options);
        WriteIfNotNull(writer, "photo_size_in_bytes", value.PhotoSizeInBytes, options);
        WriteIfNotNull(writer, "photo_download_url", value.PhotoDownloadUrl, options);
        WriteIfNotNull(writer, "group_ids", value.GroupIds, options);
        writer.WriteEndObject();
    }

    private static T? Read<T>(JsonElement root, string name, JsonSerializerOptions options)
    {
        // A missing key and a JSON null both return default(T), which is null for the nullable
        // types this converter asks for.
        if (!root.TryGetProperty(name, out var element) || element.ValueKind == JsonValueKind.Null)
        {
            return default;
        }

        return JsonSerializer.Deserialize<T>(element.GetRawText(), options);
    }

    private static void WriteIfNotNull<T>(Utf8JsonWriter writer, string name, T? value, JsonSerializerOptions options)
    {
        // Null values are omitted, so after a round trip a null plain field and an absent one look
        // the same.
        if (value is null)
        {
            return;
        }

        writer.WritePropertyName(name);
        JsonSerializer.Serialize(writer, value, options);
    }
}
