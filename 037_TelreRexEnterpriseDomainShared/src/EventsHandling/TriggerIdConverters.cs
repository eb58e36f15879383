using System.ComponentModel;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

public sealed class HandlingEventTriggerIdJsonConverter : JsonConverter<TriggerId>
{
    public override TriggerId Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        => Guid.TryParse(reader.GetString(), out var id) ? new TriggerId(id) : throw new JsonException();

    public override void Write(Utf8JsonWriter writer, TriggerId value, JsonSerializerOptions options)
        => writer.WriteStringValue(value.InternalId);
}

public sealed class HandlingEventTriggerIdConverter : TypeConverter
{
    public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType)
        => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

    public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
        => value is string s && Guid.TryParse(s, out var id)
            ? new TriggerId(id)
            : base.ConvertFrom(context, culture, value) ?? throw new NotSupportedException();
}
