using System;
using System.Buffers;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using JetBrains.Annotations;

namespace TelreRex.Enterprise.Domain.Shared;

/// <summary>
///     Analytics event unique identifier
/// </summary>
/// <param name="InternalId">Internal identifier</param>
[PublicAPI]
[JsonConverter(typeof(AnalyticsEventIdJsonConverter))]
[TypeConverter(typeof(AnalyticsEventIdConverter))]
public readonly record struct AnalyticsEventId(Guid InternalId) : IComparable<AnalyticsEventId>
{
    /// <summary>
    ///     Convert object to byte array
    /// </summary>
    /// <returns>Sequence of bytes</returns>
    public byte[] ToByteArray()
        => InternalId.ToByteArray();

    /// <summary>
    ///     Convert object to human-readable view
    /// </summary>
    /// <returns>Human-readable identifier txt format</returns>
    public override string ToString()
        => InternalId.ToString("N");

    /// <inheritdoc cref="IComparable{T}.CompareTo" />
    public int CompareTo(AnalyticsEventId other)
        => InternalId.CompareTo(other.InternalId);
}

/// <summary>
///     AnalyticsEventId json converter
/// </summary>
[PublicAPI]
public sealed class AnalyticsEventIdJsonConverter : JsonConverter<AnalyticsEventId>
{
    /// <inheritdoc cref="JsonConverter{T}.Read" />
    public override AnalyticsEventId Read(
        ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options)
    {
        // GetString returns null for a JSON null token, and TryParse rejects null, so a null or
        // malformed value becomes a JsonException. TryParse accepts the "N" text from ToString and
        // also the hyphenated form that Write emits.
        if (!Guid.TryParse(reader.GetString(), out Guid id))
            throw new JsonException();

        // Both input text forms yield the same id.
        return new AnalyticsEventId(id);
    }

    /// <inheritdoc cref="JsonConverter{T}.Write" />
    public override void Write(Utf8JsonWriter writer, AnalyticsEventId value, JsonSerializerOptions options)
        => writer.WriteStringValue(value.InternalId);
}

/// <summary>
///     AnalyticsEventId converter
/// </summary>
[PublicAPI]
public sealed class AnalyticsEventIdConverter : TypeConverter
{
    /// <inheritdoc cref="TypeConverter.CanConvertFrom(ITypeDescriptorContext?, Type)" />
    public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType)
        => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

    /// <inheritdoc cref="TypeConverter.ConvertFrom(ITypeDescriptorContext?, CultureInfo?, object)" />
    public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
    {
        // A string that fails to parse is not returned as null. It falls through to the base
        // converter.
        if (value is string serialized && Guid.TryParse(serialized, out Guid id))
            return new AnalyticsEventId(id);

        // The base converter rejects a plain string, so bad input ends in NotSupportedException. A
        // null result from the base is also turned into NotSupportedException.
        return base.ConvertFrom(context, culture, value) ?? throw new NotSupportedException();
    }
}
