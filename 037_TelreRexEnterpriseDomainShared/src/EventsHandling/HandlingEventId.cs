/*
 * Wraps a Guid as a typed identifier for handling events, ordered by the Guid's own comparison.
 * The JSON converter reads and writes it as plain Guid text, and the TypeConverter lets
 * string-based binders parse it the same way, so in payloads and routes the id is just its Guid
 * string.
 */
using System.ComponentModel;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

[JsonConverter(typeof(HandlingEventIdJsonConverter))]
[TypeConverter(typeof(HandlingEventIdConverter))]
public readonly record struct HandlingEventId(Guid InternalId)
    : IComparable<HandlingEventId>
{
    public byte[] ToByteArray() => InternalId.ToByteArray();

    public override string? ToString() => InternalId.ToString();

    public int CompareTo(HandlingEventId other)
        => InternalId.CompareTo(other.InternalId);
}

public sealed class HandlingEventIdJsonConverter
    : JsonConverter<HandlingEventId>
{
    public override HandlingEventId Read(
        ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options)
    {
        // A null or non-Guid string fails TryParse and becomes a JsonException instead of a
        // default id.
        if (!Guid.TryParse(reader.GetString(), out var handlingEventId))
        {
            throw new JsonException();
        }

        return new HandlingEventId(handlingEventId);
    }

    public override void Write(
        Utf8JsonWriter writer,
        HandlingEventId value,
        JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.InternalId);
    }
}

public sealed class HandlingEventIdConverter
    : TypeConverter
{
    public override bool CanConvertFrom(
        ITypeDescriptorContext? context,
        Type sourceType) =>
        sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

    public override object? ConvertFrom(
        ITypeDescriptorContext? context,
        CultureInfo? culture,
        object value)
        => value is string s && Guid.TryParse(s, out var id)
            ? new HandlingEventId(id)
            : base.ConvertFrom(context, culture, value) ??
              throw new NotSupportedException();
}
