/*
 * Reads JSON strings as UTF-8. When decoding fails on invalid UTF-8 bytes, it decodes the raw
 * token bytes again with code page 1251 from CodePagesEncodingProvider. Writing throws
 * NotSupportedException.
 */
using System;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelreRex.UnifiedVideoApiClient.JsonConverters;

public class NonUtfStringConverter : JsonConverter<string>
{
    private const int AlternativeCodepage = 1251;

    private static string TryOtherEncoding(Utf8JsonReader reader)
    {
        // ValueSpan holds the token's raw bytes, so JSON escape sequences are not unescaped on
        // this path.
        ReadOnlySpan<byte> bytes = reader.ValueSpan;
        EncodingProvider? provider = CodePagesEncodingProvider.Instance;
        Encoding encoding = provider.GetEncoding(AlternativeCodepage) ?? throw new InvalidOperationException(nameof(encoding));

        return encoding.GetString(bytes);
    }

    public override string? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        try
        {
            return reader.GetString();
        }
        catch (Exception ex)
            when (ex.InnerException is DecoderFallbackException)
        {
            return TryOtherEncoding(reader);
        }
    }

    public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
    {
        throw new NotSupportedException();
    }
}
