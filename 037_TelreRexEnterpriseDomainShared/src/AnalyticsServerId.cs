using System;
using System.Buffers;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using JetBrains.Annotations;

namespace TelreRex.Enterprise.Domain.Shared;

/// <summary>
///     Analytics server unique identifier
/// </summary>
/// <param name="InternalId">Internal identifier</param>
[PublicAPI]
[JsonConverter(typeof(AnalyticsServerIdJsonConverter))]
[TypeConverter(typeof(AnalyticsServerIdConverter))]
public sealed record AnalyticsServerId(Guid InternalId) : IServerId, IComparable<AnalyticsServerId>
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
        => InternalId.ToString();

    /// <summary>
    ///     Try to create from human-readable view
    /// </summary>
    /// <param name="s">Human-readable view</param>
    /// <param name="id">Created instance</param>
    /// <returns>True if success otherwise false</returns>
    [PublicAPI]
    public static bool TryCreate(string s, [NotNullWhen(true)] out AnalyticsServerId? id)
    {
        // TryParse returns false for null as well as malformed text, so a null argument gives
        // false instead of throwing.
        if (!Guid.TryParse(s, out Guid internalId))
        {
            id = null;
            return false;
        }

        id = new AnalyticsServerId(internalId);
        return true;
    }

    /// <inheritdoc cref="IComparable{T}.CompareTo" />
    public int CompareTo(AnalyticsServerId? other)
    {
        // Null sorts before every id.
        if (other is null)
            return 1;

        return InternalId.CompareTo(other.InternalId);
    }

    /// <inheritdoc cref="IComparable.CompareTo" />
    public override int CompareTo(IServerId? other)
    {
        // An id of another server kind, or null, is ordered by type name. For example, against a
        // VideoServerId, "AnalyticsServerId" compares lower, so analytics ids come first. For null
        // the name is null, and this id compares greater.
        if (other is not AnalyticsServerId serverId)
            return string.Compare(
                nameof(AnalyticsServerId),
                other?.GetType().Name,
                CultureInfo.InvariantCulture,
                CompareOptions.Ordinal);

        // Ids of the same kind are ordered by their Guid.
        return CompareTo(serverId);
    }
}

/// <summary>
///     AnalyticsServerId json converter
/// </summary>
[PublicAPI]
public sealed class AnalyticsServerIdJsonConverter : JsonConverter<AnalyticsServerId>
{
    /// <inheritdoc cref="JsonConverter{T}.Read" />
    public override AnalyticsServerId Read(
        ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options)
    {
        // A JSON null token throws IOException, not JsonException. Only malformed text gives
        // JsonException.
        if (!AnalyticsServerId.TryCreate(reader.GetString() ?? throw new IOException(), out AnalyticsServerId? value))
            throw new JsonException();

        // Write emits ToString's hyphenated form, which TryCreate reads back to an equal id.
        return value;
    }

    /// <inheritdoc cref="JsonConverter{T}.Write" />
    public override void Write(Utf8JsonWriter writer, AnalyticsServerId value, JsonSerializerOptions options)
        => writer.WriteStringValue(value.ToString());
}

/// <summary>
///     AnalyticsServerId converter
/// </summary>
[PublicAPI]
public sealed class AnalyticsServerIdConverter : TypeConverter
{
    /// <inheritdoc cref="TypeConverter.CanConvertFrom(ITypeDescriptorContext?, Type)" />
    public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType)
        => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

    /// <inheritdoc cref="TypeConverter.ConvertFrom(ITypeDescriptorContext?, CultureInfo?, object)" />
    public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
    {
        // Unparsable strings reach the base converter, which rejects them.
        if (value is string serialized && AnalyticsServerId.TryCreate(serialized, out AnalyticsServerId? id))
            return id;

        return base.ConvertFrom(context, culture, value) ?? throw new NotSupportedException();
    }
}
