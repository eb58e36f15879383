/*
 * Error payload; ServiceId and ErrorType map to the JSON keys service_id and error_type.
 */
using System.Text.Json.Serialization;

namespace TelreRex.Exporter.Models.Middleware;

public record MiddlewareErrorResponse(
    string Message,
    [property: JsonPropertyName("service_id")] string ServiceId,
    [property: JsonPropertyName("error_type")] string ErrorType);
