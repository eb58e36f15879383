/*
 * Wraps a Guid as a typed to-do list identifier, ordered by the Guid's own comparison. The JSON
 * converter reads and writes it as plain Guid text, and the TypeConverter parses the same text for
 * string-based binders, so both paths share one format.
 */
using System.ComponentModel;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

[JsonConverter(typeof(ToDoListIdJsonConverter))]
[TypeConverter(typeof(ToDoListIdConverter))]
public readonly record struct ToDoListId(Guid InternalId)
    : IComparable<ToDoListId>
{
    public byte[] ToByteArray() => InternalId.ToByteArray();

    public override string? ToString() => InternalId.ToString();

    public int CompareTo(ToDoListId other)
        => InternalId.CompareTo(other.InternalId);
}

public sealed class ToDoListIdJsonConverter
    : JsonConverter<ToDoListId>
{
    public override ToDoListId Read(
        ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options)
    {
        // A null or non-Guid string fails TryParse and becomes a JsonException instead of a
        // default id.
        if (!Guid.TryParse(reader.GetString(), out var toDoListId))
        {
            throw new JsonException();
        }

        return new ToDoListId(toDoListId);
    }

    public override void Write(
        Utf8JsonWriter writer,
        ToDoListId value,
        JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.InternalId);
    }
}

public sealed class ToDoListIdConverter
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
            ? new ToDoListId(id)
            : base.ConvertFrom(context, culture, value) ??
              throw new NotSupportedException();
}
