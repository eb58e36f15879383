/*
 * Has the same fields as the template command plus "PointID", so one message names both a template
 * and a point.
 */
using System.Text.Json.Serialization;

namespace TelreRex.Integrations.PercoWeb.Models.Perco.WebSocket;

public record WsVerifyCheckCommand(
    [property: JsonPropertyName("Cmd")] string Cmd,
    [property: JsonPropertyName("TemplateID")] uint TemplateID,
    [property: JsonPropertyName("PointID")] uint PointID);
