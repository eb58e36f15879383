/*
 * Generic wrapper that serializes any payload under "message" and its target under "to".
 */
using System.Text.Json.Serialization;

namespace TelreRex.Integrations.PercoWeb.Models.Perco.WebSocket;

public record WsOutgoingEnvelope<TMessage>([property: JsonPropertyName("to")] string To, [property: JsonPropertyName("message")] TMessage Message);
