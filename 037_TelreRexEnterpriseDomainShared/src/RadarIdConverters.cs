using System.ComponentModel;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared;

public sealed class RadarIdJsonConverter : JsonConverter<RadarId>
{
    public override RadarId Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        => RadarId.TryCreate(reader.GetString(), out RadarId? id) ? id : throw new JsonException();

    public override void Write(Utf8JsonWriter writer, RadarId value, JsonSerializerOptions options)
        => writer.WriteStringValue(value.ToString());
}

public sealed class RadarIdConverter : TypeConverter
{
    public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType)
        => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

    public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
        => value is string s && RadarId.TryCreate(s, out RadarId? id)
            ? id
            : base.ConvertFrom(context, culture, value) ?? throw new NotSupportedException();
}
