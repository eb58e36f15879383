/*
 * Wraps a Guid as a strongly typed user group id, taking value equality, ordering, hashing and
 * string form from the Guid. Attributes register a JSON converter, which reads and writes the Guid
 * as a JSON string, and a TypeConverter, which builds the id from a string. Both converters parse
 * with Guid.TryParse, so any format it accepts is read, while output uses the Guid's standard
 * hyphenated text.
 */
using System.ComponentModel;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared
{
    /// <summary>
    /// Группа пользователей
    /// </summary>
    [JsonConverter(typeof(UserGroupIdJsonConverter))]
    [TypeConverter(typeof(UserGroupIdConverter))]
    public readonly struct UserGroupId : IComparable<UserGroupId>, IEquatable<UserGroupId>
    {
        /// <summary>
        /// Идентификатор
        /// </summary>
        public Guid InternalId { get; init; }

        public UserGroupId(Guid InternalId) => this.InternalId = InternalId;

        /// <summary>
        /// Сериализует значение в локальный массив байтов
        /// </summary>
        /// <returns>Массив байтов</returns>
        public byte[] ToByteArray() => InternalId.ToByteArray();

        /// <inheritdoc/>
        public override string ToString() => InternalId.ToString();

        public int CompareTo(UserGroupId other) => InternalId.CompareTo(other.InternalId);

        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("InternalId = ");
            builder.Append(InternalId);
            return true;
        }

        public static bool operator !=(UserGroupId left, UserGroupId right) => !(left == right);

        public static bool operator ==(UserGroupId left, UserGroupId right) => left.Equals(right);

        /// <inheritdoc/>
        public override int GetHashCode() => EqualityComparer<Guid>.Default.GetHashCode(InternalId);

        /// <inheritdoc/>
        public override bool Equals(object? obj) => obj is UserGroupId other && Equals(other);

        /// <inheritdoc/>
        public bool Equals(UserGroupId other) => EqualityComparer<Guid>.Default.Equals(InternalId, other.InternalId);

        public void Deconstruct(out Guid InternalId) => InternalId = this.InternalId;
    }

    public sealed class UserGroupIdJsonConverter : JsonConverter<UserGroupId>
    {
        public override UserGroupId Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Guid.TryParse returns false for a null token as well as for malformed text, so both
            // end in a JsonException with no message.
            if (!Guid.TryParse(reader.GetString(), out Guid identity))
                throw new JsonException();
            return new(identity);
        }

        /// <summary>
        /// WriteStringValue(Guid) emits the hyphenated D format, which Read parses back unchanged.
        /// </summary>
        public override void Write(Utf8JsonWriter writer, UserGroupId value, JsonSerializerOptions options)
            => writer.WriteStringValue(value.InternalId);
    }

    public sealed class UserGroupIdConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext? context, Type? sourceType)
            => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext? context, System.Globalization.CultureInfo? culture, object value)
        {
            // A string that does not parse as a Guid is not rejected here; it falls through to the
            // base conversion like any non-string value.
            if (value is string address && Guid.TryParse(address, out Guid identity))
                return new UserGroupId(identity);

            // The null-coalescing throw turns a null base result into NotSupportedException, so
            // callers never receive null.
            return base.ConvertFrom(context, culture, value) ?? throw new NotSupportedException();
        }
    }
}
