/*
 * Server id and token pair, named serverId and token in JSON.
 */
using System.Text.Json.Serialization;

namespace TelreRex.Exporter.Models.Middleware;

public record MiddlewareVideoAuthRequest(
    [property: JsonPropertyName("serverId")] string ServerId,
    [property: JsonPropertyName("token")] string Token);
