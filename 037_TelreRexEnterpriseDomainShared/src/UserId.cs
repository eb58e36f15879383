/*
 * Wraps a Guid as a strongly typed user id, with equality, ordering, hashing and text all
 * delegated to the Guid. A JSON converter and a TypeConverter, registered by attributes, let the
 * id move between its Guid string form and the struct. Reading rejects unparsable JSON with a
 * JsonException, while the type converter hands unparsable strings to the base conversion.
 */
using System.ComponentModel;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared
{
    /// <summary>
    /// Пользователь
    /// </summary>
    [JsonConverter(typeof(UserIdJsonConverter))]
    [TypeConverter(typeof(UserIdConverter))]
    public readonly struct UserId : IComparable<UserId>, IEquatable<UserId>
    {
        /// <summary>
        /// Идентификатор
        /// </summary>
        public Guid InternalId { get; init; }

        public UserId(Guid InternalId) => this.InternalId = InternalId;

        /// <summary>
        /// Сериализует значение в локальный массив байтов
        /// </summary>
        /// <returns>Массив байтов</returns>
        public byte[] ToByteArray() => InternalId.ToByteArray();

        /// <inheritdoc/>
        public override string ToString() => InternalId.ToString();

        public int CompareTo(UserId other) => InternalId.CompareTo(other.InternalId);

        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("InternalId = ");
            builder.Append(InternalId);
            return true;
        }

        public static bool operator !=(UserId left, UserId right) => !(left == right);

        public static bool operator ==(UserId left, UserId right) => left.Equals(right);

        /// <inheritdoc/>
        public override int GetHashCode() => EqualityComparer<Guid>.Default.GetHashCode(InternalId);

        /// <inheritdoc/>
        public override bool Equals(object? obj) => obj is UserId other && Equals(other);

        /// <inheritdoc/>
        public bool Equals(UserId other) => EqualityComparer<Guid>.Default.Equals(InternalId, other.InternalId);

        public void Deconstruct(out Guid InternalId) => InternalId = this.InternalId;
    }

    public sealed class UserIdJsonConverter : JsonConverter<UserId>
    {
        public override UserId Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // A null token and malformed text both make Guid.TryParse return false, and both throw
            // a JsonException with no message.
            if (!Guid.TryParse(reader.GetString(), out Guid identity))
                throw new JsonException();
            return new(identity);
        }

        /// <summary>
        /// Writes the Guid in hyphenated D format, the same text Read expects.
        /// </summary>
        public override void Write(Utf8JsonWriter writer, UserId value, JsonSerializerOptions options)
            => writer.WriteStringValue(value.InternalId);
    }

    public sealed class UserIdConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext? context, Type? sourceType)
            => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext? context, System.Globalization.CultureInfo? culture, object value)
        {
            // A string that is not a valid Guid is not rejected here; it goes on to the base
            // conversion like any non-string value.
            if (value is string serialized && Guid.TryParse(serialized, out Guid identity))
                return new UserId(identity);

            // A null result from the base call becomes NotSupportedException, so the method never
            // returns null.
            return base.ConvertFrom(context, culture, value) ?? throw new NotSupportedException();
        }
    }
}
