using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared;

/// <summary>
///     NVR server unique identifier
/// </summary>
/// <param name="InternalId">Internal identifier</param>
[JsonConverter(typeof(NvrServerIdJsonConverter))]
[TypeConverter(typeof(NvrServerIdConverter))]
public sealed record NvrServerId(Guid InternalId) : IServerId, IComparable<NvrServerId>
{
    public override string ToString() => InternalId.ToString();

    public static bool TryCreate(string s, [NotNullWhen(true)] out NvrServerId? id)
    {
        id = Guid.TryParse(s, out Guid internalId) ? new NvrServerId(internalId) : null;
        return id is not null;
    }

    public int CompareTo(NvrServerId? other) => other is null ? 1 : InternalId.CompareTo(other.InternalId);

    /// <summary>
    ///     Ids of another server kind are ordered by type name, as the other server ids do.
    /// </summary>
    public override int CompareTo(IServerId? other) => other is NvrServerId serverId
        ? CompareTo(serverId)
        : string.Compare(nameof(NvrServerId), other?.GetType().Name, CultureInfo.InvariantCulture, CompareOptions.Ordinal);
}

public sealed class NvrServerIdJsonConverter : JsonConverter<NvrServerId>
{
    public override NvrServerId Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        => NvrServerId.TryCreate(reader.GetString(), out NvrServerId? id) ? id : throw new JsonException();

    public override void Write(Utf8JsonWriter writer, NvrServerId value, JsonSerializerOptions options)
        => writer.WriteStringValue(value.ToString());
}

public sealed class NvrServerIdConverter : TypeConverter
{
    public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType)
        => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

    public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
        => value is string s && NvrServerId.TryCreate(s, out NvrServerId? id)
            ? id
            : base.ConvertFrom(context, culture, value) ?? throw new NotSupportedException();
}
