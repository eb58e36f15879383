/*
 * Serializes a command name under "Cmd" and an unsigned "TemplateID", both keys in PascalCase.
 */
using System.Text.Json.Serialization;

namespace TelreRex.Integrations.PercoWeb.Models.Perco.WebSocket;

public record WsTemplateCommand(
    [property: JsonPropertyName("Cmd")] string Cmd,
    [property: JsonPropertyName("TemplateID")] uint TemplateID);
