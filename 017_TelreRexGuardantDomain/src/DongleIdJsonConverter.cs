/*
 * Reads and writes DongleId as a JSON hex string through DongleId's own parse and format methods.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelreRex.Guardant.Domain;

public sealed class DongleIdJsonConverter : JsonConverter<DongleId>
{
    public override DongleId Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // A null or non-hex string fails parsing and raises JsonException.
        if (!DongleId.TryParse(reader.GetString()!, out var dongleId))
        {
            throw new JsonException();
        }

        return dongleId;
    }

    public override void Write(Utf8JsonWriter writer, DongleId value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.ToString());
    }
}
