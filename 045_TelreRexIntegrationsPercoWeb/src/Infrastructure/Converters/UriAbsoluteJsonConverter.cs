using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelreRex.Integrations.PercoWeb.Infrastructure.Converters;

/// <summary>
/// Reads and writes a Uri as an absolute address; a relative one is refused.
/// </summary>
public class UriAbsoluteJsonConverter : JsonConverter<Uri>
{
    public override Uri Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
        Uri.TryCreate(reader.GetString(), UriKind.Absolute, out var uri) ? uri : throw new JsonException("Адрес должен быть абсолютным");

    public override void Write(Utf8JsonWriter writer, Uri value, JsonSerializerOptions options) => writer.WriteStringValue(value.AbsoluteUri);
}
