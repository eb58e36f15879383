/*
 * Wraps a non-empty server identifier string behind a private constructor, so TryCreate is the
 * only way to build one, and converts it to and from text for JSON and TypeConverter binding.
 * Ordering is ordinal on the string among video server ids; against other IServerId kinds it falls
 * back to comparing type names.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared;

[JsonConverter(typeof(VideoServerIdJsonConverter))]
[TypeConverter(typeof(VideoServerIdConverter))]
public sealed record VideoServerId : IServerId, IComparable<VideoServerId>
{
    private string InternalId { get; }

    private VideoServerId(string id) => InternalId = id;

    public override string ToString() => InternalId;

    public static bool TryCreate(string s, [NotNullWhen(true)] out VideoServerId? id)
    {
        // Null and empty are rejected; whitespace is accepted as is.
        if (string.IsNullOrEmpty(s))
        {
            id = null;
            return false;
        }

        id = new VideoServerId(s);
        return true;
    }

    public int CompareTo(VideoServerId? other) => string.Compare(InternalId, other?.InternalId, StringComparison.Ordinal);

    /// <summary>
    /// Mixed kinds are ordered by their type names; a null other gives a positive result.
    /// </summary>
    public override int CompareTo(IServerId? other) => other is VideoServerId videoServerId ? CompareTo(videoServerId) : string.Compare(nameof(VideoServerId), other?.GetType().Name, StringComparison.Ordinal);
}

public sealed class VideoServerIdJsonConverter : JsonConverter<VideoServerId>
{
    /// <summary>
    /// A JSON null raises IOException, while an empty string raises JsonException.
    /// </summary>
    public override VideoServerId Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        => !VideoServerId.TryCreate(reader.GetString() ?? throw new IOException(), out VideoServerId? id) ? throw new JsonException() : id;

    public override void Write(Utf8JsonWriter writer, VideoServerId value, JsonSerializerOptions options) => 
        writer.WriteStringValue(value.ToString());
}


public sealed class VideoServerIdConverter : TypeConverter
{
    public override bool CanConvertFrom(ITypeDescriptorContext? context, Type? sourceType)
        => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

    public override object? ConvertFrom(ITypeDescriptorContext? context, System.Globalization.CultureInfo? culture, object? value)
    {
        // Empty strings fall through to the base converter, which rejects them.
        if (value is string s && VideoServerId.TryCreate(s, out VideoServerId? id))
            return id;

        return base.ConvertFrom(context, culture, value) ?? throw new NotSupportedException();
    }
}
