/*
 * Wraps an absolute Uri as a server address that sorts and prints without a trailing slash, and
 * plugs it into System.Text.Json and TypeDescriptor conversion. The JSON converter accepts only
 * non-empty absolute URI strings and writes the raw Uri text back. The type converter builds the
 * Uri straight from a string and lets the Uri constructor reject bad input.
 */
using System.ComponentModel;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared
{
    /// <summary>
    /// Адрес сервера
    /// </summary>
    [JsonConverter(typeof(ServerAddressJsonConverter))]
    [TypeConverter(typeof(ServerAddressConverter))]
    public sealed record ServerAddress(Uri InternalAddress) : IComparable<ServerAddress>
    {
        internal Uri InternalAddress { get; } = InternalAddress;

        /// <summary>
        /// Протокол
        /// </summary>
        public string Scheme => InternalAddress.Scheme;

        /// <summary>
        /// Имя
        /// </summary>
        public string Host => InternalAddress.Host;

        /// <summary>
        /// Порт
        /// </summary>
        public ushort Port => unchecked((ushort)InternalAddress.Port);

        /// <summary>
        /// Compares the trimmed string forms ordinally, so a null other sorts before this address.
        /// </summary>
        public int CompareTo(ServerAddress? other)
            => string.Compare(ToString(), other?.ToString(), StringComparison.Ordinal);

        /// <summary>
        /// Представление адреса
        /// </summary>
        public override string ToString() => InternalAddress.ToString().TrimEnd('/');
    }

    public sealed class ServerAddressJsonConverter : JsonConverter<ServerAddress>
    {
        public override ServerAddress Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            string? value = reader.GetString();
            if (string.IsNullOrEmpty(value))
                throw new JsonException(Properties.Resource.ServerAddressIsEmptyError);

            if (!Uri.TryCreate(value, UriKind.Absolute, out Uri? address))
                throw new JsonException(Properties.Resource.ServerAddressIsWrongError);

            return new ServerAddress(address);
        }

        /// <summary>
        /// Writes the untrimmed Uri text, so the JSON can hold a trailing slash that ToString
        /// drops; Read accepts either form.
        /// </summary>
        public override void Write(Utf8JsonWriter writer, ServerAddress value, JsonSerializerOptions options)
            => writer.WriteStringValue(value.InternalAddress.ToString());
    }

    public sealed class ServerAddressConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext? context, Type? sourceType)
            => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext? context, System.Globalization.CultureInfo? culture, object value)
        {
            if (value is string address)
                return new ServerAddress(new Uri(address));

            return base.ConvertFrom(context, culture, value) ?? throw new NotSupportedException();
        }
    }
}
