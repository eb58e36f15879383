/*
 * Wraps a Guid as a typed identifier that compares, prints and yields bytes exactly as that Guid
 * does. The JSON converter and the TypeConverter both parse it from a Guid string. JSON output is
 * written as the Guid string, so values round-trip through JSON and through string-based
 * conversion.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

[JsonConverter(typeof(ConfigGroupIdJsonConverter))]
[TypeConverter(typeof(ConfigGroupIdConverter))]
public readonly record struct ConfigGroupId(Guid InternalId) : IComparable<ConfigGroupId>
{
    public byte[] ToByteArray()
    {
        return InternalId.ToByteArray();
    }

    public override string ToString()
    {
        return InternalId.ToString();
    }

    public int CompareTo(ConfigGroupId other)
    {
        return InternalId.CompareTo(other.InternalId);
    }
}

public sealed class ConfigGroupIdJsonConverter : JsonConverter<ConfigGroupId>
{
    public override ConfigGroupId Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // A null token gives null, which TryParse rejects, so it ends in JsonException like any
        // non-Guid string.
        if (!Guid.TryParse(reader.GetString(), out var internalId))
            throw new JsonException();

        return new ConfigGroupId(internalId);
    }

    public override void Write(Utf8JsonWriter writer, ConfigGroupId value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.InternalId);
    }
}

public sealed class ConfigGroupIdConverter : TypeConverter
{
    public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType)
    {
        return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
    }

    public override object ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
    {
        // Only strings that parse as a Guid are handled here.
        if (value is string stValue && Guid.TryParse(stValue, out var internalId))
            return new ConfigGroupId(internalId);

        // Unparseable strings and other value types go to the base converter; a null result there
        // becomes NotSupportedException.
        return base.ConvertFrom(context, culture, value) ?? throw new NotSupportedException();
    }
}
