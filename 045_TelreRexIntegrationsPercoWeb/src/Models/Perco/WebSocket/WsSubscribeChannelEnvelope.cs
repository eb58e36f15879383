/*
 * Serializes to a JSON object with a single "subscribe" string field.
 */
using System.Text.Json.Serialization;

namespace TelreRex.Integrations.PercoWeb.Models.Perco.WebSocket;

public record WsSubscribeChannelEnvelope([property: JsonPropertyName("subscribe")] string Subscribe);
