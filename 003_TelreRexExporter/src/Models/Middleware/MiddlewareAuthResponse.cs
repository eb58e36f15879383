/*
 * Binds the snake_case JSON keys access_token, token_type and expires_in to three typed record
 * properties.
 */
using System.Text.Json.Serialization;

namespace TelreRex.Exporter.Models.Middleware;

public record MiddlewareAuthResponse(
    [property: JsonPropertyName("access_token")] string AccessToken,
    [property: JsonPropertyName("token_type")] string TokenType,
    [property: JsonPropertyName("expires_in")] int ExpiresIn);
