/*
 * Wraps a Guid as a typed reaction identifier, ordered by the Guid's own comparison. The JSON
 * converter reads and writes it as plain Guid text, and the TypeConverter parses the same text for
 * string-based binders, so both paths share one format.
 */
using System.ComponentModel;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

[JsonConverter(typeof(ReactionIdJsonConverter))]
[TypeConverter(typeof(ReactionIdConverter))]
public readonly record struct ReactionId(Guid InternalId)
    : IComparable<ReactionId>
{
    public byte[] ToByteArray() => InternalId.ToByteArray();

    public override string? ToString() => InternalId.ToString();

    public int CompareTo(ReactionId other)
        => InternalId.CompareTo(other.InternalId);
}

public sealed class ReactionIdJsonConverter
    : JsonConverter<ReactionId>
{
    public override ReactionId Read(
        ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options)
    {
        // A null or non-Guid string fails TryParse and becomes a JsonException instead of a
        // default id.
        if (!Guid.TryParse(reader.GetString(), out var reactionId))
        {
            throw new JsonException();
        }

        return new ReactionId(reactionId);
    }

    public override void Write(
        Utf8JsonWriter writer,
        ReactionId value,
        JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.InternalId);
    }
}

public sealed class ReactionIdConverter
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
            ? new ReactionId(id)
            : base.ConvertFrom(context, culture, value) ??
              throw new NotSupportedException();
}
