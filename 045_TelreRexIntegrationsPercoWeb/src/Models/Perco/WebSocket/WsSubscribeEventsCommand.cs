/*
 * Serializes a command name under "Cmd" and a list of integers under lowercase "events".
 */
using System.Text.Json.Serialization;

namespace TelreRex.Integrations.PercoWeb.Models.Perco.WebSocket;

public record WsSubscribeEventsCommand(
    [property: JsonPropertyName("Cmd")] string Cmd,
    [property: JsonPropertyName("events")] IReadOnlyList<int> Events);
