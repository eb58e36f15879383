/*
 * Holds raw signature bytes with value equality over their content and an uppercase hex text form.
 * The JSON and type converters both convert through Convert hex methods, so signatures travel as
 * hex strings and come back as byte arrays. Malformed hex surfaces as a FormatException from
 * Convert.FromHexString rather than as a converter-specific error.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LicenseServer.Domain;

[JsonConverter(typeof(SignatureJsonConverter))]
[TypeConverter(typeof(SignatureConverter))]
public record Signature( byte[] Bytes ) : IComparable<Signature>
{
    /// <summary>
    /// Uppercase hex with no separators, e.g. bytes 0x0A, 0xFF give "0AFF".
    /// </summary>
    public override string ToString()
    {
        return Convert.ToHexString( Bytes );
    }

    /// <summary>
    /// Reports only match or mismatch: 0 for identical bytes, 1 for any difference regardless of
    /// order, -1 for null.
    /// </summary>
    public int CompareTo( Signature? other )
    {
        if ( other == null )
            return -1;

        return Bytes.SequenceEqual( other.Bytes ) ? 0 : 1;
    }

    /// <summary>
    /// The default record equality would compare array references; this compares the contents byte
    /// by byte.
    /// </summary>
    public virtual bool Equals( Signature? other )
    {
        if ( other is null )
            return false;

        if ( ReferenceEquals( this,
                              other ) )
            return true;

        return Bytes.SequenceEqual( other.Bytes );
    }

    /// <summary>
    /// XOR of every byte seeded with 13, e.g. {1, 2} gives 13^1^2 = 14; byte order does not matter,
    /// and equal arrays always hash alike.
    /// </summary>
    public override int GetHashCode() =>
        Bytes.Aggregate( 13,
                         ( acc,
                           item ) => acc ^ item );

    protected virtual bool PrintMembers( StringBuilder builder )
    {
        RuntimeHelpers.EnsureSufficientExecutionStack();                
        
        builder.Append( nameof(Bytes) );
        builder.Append( " = " );
        // Appends the array object's own ToString, not the hex text that ToString above returns.
        builder.Append( Bytes );
        

        return true;

    }
}

public sealed class SignatureJsonConverter : JsonConverter<Signature>
{
    public override Signature Read( ref Utf8JsonReader reader,
                                    Type typeToConvert,
                                    JsonSerializerOptions options )
    {
        
        // A JSON null becomes an empty string and thus an empty signature. Odd-length or non-hex
        // text throws FormatException.
        return new Signature( Convert.FromHexString( reader.GetString() ?? string.Empty ) );
        
    }

    public override void Write( Utf8JsonWriter writer,
                                Signature value,
                                JsonSerializerOptions options )
    {
        writer.WriteStringValue( Convert.ToHexString( value.Bytes ) );
    }
}

public sealed class SignatureConverter : TypeConverter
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
        // Every string is decoded directly, so invalid hex throws FormatException here instead of
        // reaching the base converter.
        if ( value is string key )
            return new Signature( Convert.FromHexString( key ) );

        return base.ConvertFrom( context,
                                 culture,
                                 value ) ?? throw new NotSupportedException();
    }
}
