/*
 * Wraps a Guid used to detect repeated requests, creating new keys as version 7 Guids so that they
 * carry their creation time. TryGetTimestamp recovers that time from the Guid bytes, and the JSON
 * and type converters read and write the standard Guid text form. Parsing accepts any Guid
 * version, so a key may have no recoverable timestamp.
 */
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.ComponentModel;

namespace LicenseServer.Domain;

[JsonConverter(typeof(IdempotencyKeyJsonConverter))]
[TypeConverter(typeof(IdempotencyKeyConverter))]
public readonly record struct IdempotencyKey( Guid Key )
    : IComparable<IdempotencyKey>
{
    /// <summary>
    /// Version 7 Guids embed the current Unix time in milliseconds, which TryGetTimestamp later
    /// extracts.
    /// </summary>
    public static IdempotencyKey CreateNew() =>
        new IdempotencyKey( Guid.CreateVersion7() );

    /// <summary>
    /// Guid.ToByteArray stores the first three Guid fields little-endian, so this byte order
    /// differs from the order of the hex digits in the text form.
    /// </summary>
    public byte[] ToByteArray() =>
        Key.ToByteArray();

    public override string ToString()
    {
        return Key.ToString();
    }

    public int CompareTo( IdempotencyKey other )
    {
        return Key.CompareTo( other.Key );
    }

    public bool TryGetTimestamp( out DateTimeOffset timestamp )
    {
        // Any other version, including keys parsed from text, has no defined timestamp field.
        if ( Key.Version != 7 )
        {
            timestamp = default;
            return false;
        }

        // Because ToByteArray reverses the first 4-byte and the next 2-byte field, bytes 3..0 then
        // 5..4 rebuild the big-endian value; e.g. "0190a1b2-c3d4-7…" yields bytes b2 a1 90 01 d4
        // c3 and reassembles to 0x0190a1b2c3d4.
        var bytes = Key.ToByteArray();

        // Bytes 0–5 contain the 48-bit Unix epoch in milliseconds (big-endian)
        long unixMillis = (long)bytes[3] << 40
                          | (long)bytes[2] << 32
                          | (long)bytes[1] << 24
                          | (long)bytes[0] << 16;
        unixMillis |= (long)bytes[5] << 8
                      | (long)bytes[4];

        // A 48-bit value past the largest DateTimeOffset (year 9999) makes
        // FromUnixTimeMilliseconds throw ArgumentOutOfRangeException.
        timestamp = DateTimeOffset.FromUnixTimeMilliseconds( unixMillis );
        return true;
    }

    private bool PrintMembers( StringBuilder builder )
    {
        builder.Append( "Key = " );
        builder.Append( Key.ToString() );
        return true;
    }
}

public sealed class IdempotencyKeyJsonConverter : JsonConverter<IdempotencyKey>
{
    public override IdempotencyKey Read( ref Utf8JsonReader reader,
                                         Type typeToConvert,
                                         JsonSerializerOptions options )
    {
        var str = reader.GetString();
        // Guid.TryParse accepts any of its standard formats, and a JSON null gives a null string
        // that fails parsing.
        if ( !Guid.TryParse( str, out var guid ) )
            throw new JsonException();
        return new IdempotencyKey( guid );
    }

    /// <summary>
    /// The Guid overload writes the standard hyphenated lowercase form.
    /// </summary>
    public override void Write( Utf8JsonWriter writer,
                                IdempotencyKey value,
                                JsonSerializerOptions options ) =>
        writer.WriteStringValue( value.Key );
}

public sealed class IdempotencyKeyConverter : TypeConverter
{
    public override bool CanConvertFrom( ITypeDescriptorContext? context,
                                         Type sourceType )
    {
        return sourceType == typeof(string) || base.CanConvertFrom( context,
                                                                    sourceType );
    }

    public override object? ConvertFrom( ITypeDescriptorContext? context,
                                         CultureInfo? culture,
                                         object value )
    {
        // Strings that fail to parse go to the base converter, which throws.
        if ( value is string key &&
             Guid.TryParse( key,
                            out var guid ) )
            return new IdempotencyKey( guid );

        return base.ConvertFrom( context,
                                 culture,
                                 value ) ?? throw new NotSupportedException();
    }
}
