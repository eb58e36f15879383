/*
 * Converts a PersonChangeSet to and from a JSON object with snake_case keys. Names, gender, photo
 * metadata, birth date and group ids are read as plain values, where an absent key and a null both
 * mean null. Position and division instead keep a changed flag that is set whenever their key is
 * present, which separates an explicit null from an absent key. Write is the inverse: plain fields
 * appear only when non-null. Position and division appear, possibly as null, whenever they are
 * flagged.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using TelreRex.EntityCatalog.SDK.Models;

namespace TelreRex.EntityCatalog.SDK.Serialization;

public sealed class PersonChangeSetJsonConverter : JsonConverter<PersonChangeSet>
{
    public override PersonChangeSet Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        using var document = JsonDocument.ParseValue(ref reader);
        var root = document.RootElement;

        // {"position":null} gives PositionChanged true and Position null; with no "position" key
        // both the flag and the value stay false and null.
        var positionChanged = root.TryGetProperty("position", out var positionElement);
        var position = positionChanged && positionElement.ValueKind != JsonValueKind.Null
            ? JsonSerializer.Deserialize<PositionResponse>(positionElement, options)
            : null;

        // Division follows the same rule: key presence alone sets DivisionChanged, whatever the
        // value.
        var divisionChanged = root.TryGetProperty("division", out var divisionElement);
        var division = divisionChanged && divisionElement.ValueKind != JsonValueKind.Null
            ? JsonSerializer.Deserialize<DivisionResponse>(divisionElement, options)
            : null;

        return new PersonChangeSet(
            LastName: Read<string?>(root, "last_name", options),
            FirstName: Read<string?>(root, "first_name", options),
            Patronymic: Read<string?>(root, "patronymic", options),
            Gender: Read<PersonGender?>(root, "gender", options),
            OriginalPhotoContentType: Read<string?>(root, "original_photo_content_type", options),
            OriginalPhotoSizeInBytes: Read<int?>(root, "original_photo_size_in_bytes", options),
            OriginalPhotoDownloadUrl: Read<string?>(root, "original_photo_download_url", options),
            DisplayPhotoContentType: Read<string?>(root, "display_photo_content_type", options),
            DisplayPhotoSizeInBytes: Read<int?>(root, "display_photo_size_in_bytes", options),
            DisplayPhotoDownloadUrl: Read<string?>(root, "display_photo_download_url", options),
            BirthDate: Read<DateOnly?>(root, "birth_date", options),
            GroupIds: Read<IReadOnlyCollection<Guid>?>(root, "group_ids", options),
            Position: position,
            Division: division)
        {
            PositionChanged = positionChanged,
            DivisionChanged = divisionChanged
        };
    }

    public override void Write(Utf8JsonWriter writer, PersonChangeSet value, JsonSerializerOptions options)
    {
        writer.WriteStartObject();
        // Plain fields are written first and the flagged objects last; Read looks keys up by name,
        // so this order does not affect a round trip.
        WriteIfNotNull(writer, "last_name", value.LastName, options);
        WriteIfNotNull(writer, "first_name", value.FirstName, options);
        WriteIfNotNull(writer, "patronymic", value.Patronymic, options);
        WriteIfNotNull(writer, "gender", value.Gender, options);
        WriteIfNotNull(writer, "original_photo_content_type", value.OriginalPhotoContentType, options);
        WriteIfNotNull(writer, "original_photo_size_in_bytes", value.OriginalPhotoSizeInBytes, options);
        WriteIfNotNull(writer, "original_photo_download_url", value.OriginalPhotoDownloadUrl, options);
        WriteIfNotNull(writer, "display_photo_content_type", value.DisplayPhotoContentType, options);
        WriteIfNotNull(writer, "display_photo_size_in_bytes", value.DisplayPhotoSizeInBytes, options);
        WriteIfNotNull(writer, "display_photo_download_url", value.DisplayPhotoDownloadUrl, options);
        WriteIfNotNull(writer, "birth_date", value.BirthDate, options);
        WriteIfNotNull(writer, "group_ids", value.GroupIds, options);
        // With the flag set, a null Position is still written as JSON null, so the change survives
        // being read back.
        if (value.PositionChanged)
        {
            writer.WritePropertyName("position");
            JsonSerializer.Serialize(writer, value.Position, options);
        }

        if (value.DivisionChanged)
        {
            writer.WritePropertyName("division");
            JsonSerializer.Serialize(writer, value.Division, options);
        }

        writer.WriteEndObject();
    }

    private static T? Read<T>(JsonElement root, string name, JsonSerializerOptions options)
    {
        // A missing key or a JSON null returns default(T), which is null for the nullable types
        // requested here.
        if (!root.TryGetProperty(name, out var element) || element.ValueKind == JsonValueKind.Null)
        {
            return default;
        }

        // Deserializing the raw text uses the same options. How gender and birth_date are
        // represented therefore depends on the converters those options carry.
        return JsonSerializer.Deserialize<T>(element.GetRawText(), options);
    }

    private static void WriteIfNotNull<T>(Utf8JsonWriter writer, string name, T? value, JsonSerializerOptions options)
    {
        // Null values are skipped, so a plain field cannot be sent as an explicit JSON null
        // through this converter.
        if (value is null)
        {
            return;
        }

        writer.WritePropertyName(name);
        JsonSerializer.Serialize(writer, value, options);
    }
}
