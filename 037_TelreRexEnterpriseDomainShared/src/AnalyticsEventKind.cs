/*
 * Wraps an event kind name in a record ordered by ordinal string comparison, so "B" sorts before
 * "a", and any kind sorts after a null one. JSON reads a string token into a kind and writes the
 * name back as a JSON string, while the type converter builds a kind from any string.
 */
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
///     Analytics event kind
/// </summary>
/// <param name="InternalName">Internal name</param>
[PublicAPI]
[JsonConverter(typeof(AnalyticsEventKindJsonConverter))]
[TypeConverter(typeof(AnalyticsEventKindConverter))]
public sealed record AnalyticsEventKind(string InternalName) : IComparable<AnalyticsEventKind>
{
    /// <summary>
    ///     Convert object to human-readable view
    /// </summary>
    /// <returns>Human-readable sequence</returns>
    public override string ToString()
        => InternalName;

    /// <inheritdoc cref="IComparable{T}.CompareTo" />
    public int CompareTo(AnalyticsEventKind? other)
        => string.Compare(InternalName, other?.InternalName, StringComparison.Ordinal);
}

/// <summary>
///     AnalyticsEventKind json converter
/// </summary>
[PublicAPI]
public sealed class AnalyticsEventKindJsonConverter : JsonConverter<AnalyticsEventKind>
{
    /// <inheritdoc cref="JsonConverter{T}.Read" />
    public override AnalyticsEventKind Read(
        ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options)
    {
        // GetString returns null for a JSON null token and throws for tokens that are not strings.
        string? readerString = reader.GetString();

        // Null and empty names both become a JsonException, so a kind read from JSON always has a
        // non-empty name.
        if (string.IsNullOrEmpty(readerString))
            throw new JsonException();

        return new AnalyticsEventKind(readerString);
    }

    /// <inheritdoc cref="JsonConverter{T}.Write" />
    public override void Write(Utf8JsonWriter writer, AnalyticsEventKind value, JsonSerializerOptions options)
        => writer.WriteStringValue(value.InternalName);
}

/// <summary>
///     AnalyticsEventKind converter
/// </summary>
[PublicAPI]
public sealed class AnalyticsEventKindConverter : TypeConverter
{
    /// <inheritdoc cref="TypeConverter.CanConvertFrom(ITypeDescriptorContext?, Type)" />
    public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType)
        => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

    /// <inheritdoc cref="TypeConverter.ConvertFrom(ITypeDescriptorContext?, CultureInfo?, object)" />
    public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
    {
        // Any string becomes a kind here, including an empty one, since no parsing or check is
        // applied.
        if (value is string serialized)
            return new AnalyticsEventKind(serialized);

        // The base converter handles non-string input, and the ?? turns a null result into
        // NotSupportedException.
        return base.ConvertFrom(context, culture, value) ?? throw new NotSupportedException();
    }
}
