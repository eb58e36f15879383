/*
 * Wraps a numeric dongle identifier whose text form is hexadecimal and attaches converters so that
 * JSON and string binding use that form. ToString writes hex and TryParse reads it back, and both
 * converters go through that pair, so a value written by one can be read by the others. Ordering
 * follows the numeric value.
 */
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.ComponentModel;

namespace LicenseServer.Domain;

[JsonConverter(typeof(DongleIdJsonConverter))]
[TypeConverter(typeof(DongleIdConverter))]
public readonly record struct DongleId( uint InternalId ) : IComparable<DongleId>
{
    /// <summary>
    /// Uppercase hex with no prefix or padding, e.g. 255 gives "FF" and 4096 gives "1000".
    /// </summary>
    public override string ToString()
    {
        return InternalId.ToString( "X" );
    }

    public int CompareTo( DongleId other )
    {
        return InternalId.CompareTo( other.InternalId );
    }

    /// <summary>
    /// HexNumber allows surrounding whitespace but no "0x" prefix. Null, non-hex text or more than
    /// eight significant digits return false.
    /// </summary>
    public static bool TryParse( string s,
                                 out DongleId dongleId )
    {
        if ( uint.TryParse( s,
                            NumberStyles.HexNumber,
                            CultureInfo.InvariantCulture,
                            out uint id ) )
        {
            dongleId = new DongleId( id );
            return true;
        }

        // On failure the out value is id 0, so callers must check the return value.
        dongleId = new DongleId( 0 );
        return false;
    }

    private bool PrintMembers( StringBuilder builder )
    {                
        // Writes the decimal value, unlike the hex form ToString returns.
        builder.Append( "InternalId = " );
        builder.Append( InternalId.ToString() );
        return true;
    }
}

public sealed class DongleIdJsonConverter : JsonConverter<DongleId>
{
    public override DongleId Read( ref Utf8JsonReader reader,
                                   Type typeToConvert,
                                   JsonSerializerOptions options )
    {
        // A JSON null yields a null string here, which TryParse rejects, so it ends in a
        // JsonException like any other invalid text.
        var str = reader.GetString();
        if ( !DongleId.TryParse( str, out var dongleId ) )
            throw new JsonException();
        return dongleId;        
    }

    /// <summary>
    /// Emits the same hex text that Read accepts.
    /// </summary>
    public override void Write( Utf8JsonWriter writer,
                                        DongleId value,
                                        JsonSerializerOptions options ) =>
        writer.WriteStringValue( value.ToString() );
}

public sealed class DongleIdConverter : TypeConverter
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
        // Strings that do not parse as hex fall through to the base converter, which throws for
        // them just as it does for unsupported types.
        if ( value is string key &&
             DongleId.TryParse( key,
                                out var dongleId ) )
            return dongleId;

        return base.ConvertFrom( context,
                                 culture,
                                 value ) ?? throw new NotSupportedException();
    }
}
