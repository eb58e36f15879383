/*
 * Turns an HTTP response body into a JsonUploadSessionResult. An empty body gives a null result,
 * and a JSON media type is parsed as a JSON element. Any other body, or JSON that fails to parse,
 * is decoded as text with the declared charset and wrapped as a JSON string.
 */
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;

namespace TelreRex.Exporter.Services;

internal static class ResultJsonParser
{
    public static async Task<JsonUploadSessionResult> ReadAsync(HttpContent content, CancellationToken ct)
    {
        var bytes = await content.ReadAsByteArrayAsync(ct);

        if (bytes.Length == 0)
        {
            return new JsonUploadSessionResult(null);
        }

        var contentType = content.Headers.ContentType;

        if (IsJson(contentType?.MediaType))
        {
            try
            {
                using var document = JsonDocument.Parse(bytes);
                // Clone lets the element outlive the document that is disposed at the end of this
                // block.
                return new JsonUploadSessionResult(document.RootElement.Clone());
            }
            catch (JsonException)
            {
            }
        }

        var encoding = GetEncoding(contentType);
        var text = encoding.GetString(bytes);
        
        // For example, a plain-text body OK becomes the JSON string "OK".
        return new JsonUploadSessionResult(JsonSerializer.SerializeToElement(text));
    }

    private static bool IsJson(string? mediaType)
    {
        // Matches application/json and suffixed types such as application/problem+json, ignoring
        // case.
        return mediaType is not null &&
               (mediaType.Equals("application/json",
                   StringComparison.OrdinalIgnoreCase) ||
                mediaType.EndsWith("+json",
                    StringComparison.OrdinalIgnoreCase));
    }

    private static Encoding GetEncoding(MediaTypeHeaderValue? contentType)
    {
        if (string.IsNullOrEmpty(contentType?.CharSet))
            return Encoding.UTF8;

        try
        {
            // A charset that .NET does not recognise throws ArgumentException, which falls back to
            // UTF-8 below.
            return Encoding.GetEncoding(contentType.CharSet);
        }
        catch (ArgumentException)
        {
            return Encoding.UTF8; // неизвестная кодировка — откатываемся
        }
    }
}
