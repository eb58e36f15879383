using System.ComponentModel;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared;

/// <summary>
///     Role (a set of rights given to users and groups) unique identifier
/// </summary>
[JsonConverter(typeof(RoleIdJsonConverter))]
[TypeConverter(typeof(RoleIdConverter))]
public readonly record struct RoleId(Guid InternalId) : IComparable<RoleId>
{
    public override string ToString() => InternalId.ToString();

    public int CompareTo(RoleId other) => InternalId.CompareTo(other.InternalId);
}

public sealed class RoleIdJsonConverter : JsonConverter<RoleId>
{
    public override RoleId Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        => Guid.TryParse(reader.GetString(), out var id) ? new RoleId(id) : throw new JsonException();

    public override void Write(Utf8JsonWriter writer, RoleId value, JsonSerializerOptions options)
        => writer.WriteStringValue(value.InternalId);
}

public sealed class RoleIdConverter : TypeConverter
{
    public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType)
        => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

    public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
        => value is string s && Guid.TryParse(s, out var id)
            ? new RoleId(id)
            : base.ConvertFrom(context, culture, value) ?? throw new NotSupportedException();
}
