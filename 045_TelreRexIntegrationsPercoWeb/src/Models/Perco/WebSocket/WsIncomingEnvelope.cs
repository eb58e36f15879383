using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelreRex.Integrations.PercoWeb.Models.Perco.WebSocket
{
    /// <summary>
    /// Общий входящий конверт PERCo v5.3.4.
    /// Сначала десериализуется сюда → потом можно проверить uid/code → затем парсить message в dispatcher.
    /// </summary>
    public record WsIncomingEnvelope(
        [property: JsonPropertyName("uid")] string? Uid,
        [property: JsonPropertyName("from")] string? From,
        [property: JsonPropertyName("subscribe")] string? Subscribe,
        [property: JsonPropertyName("code")] int? Code,
        [property: JsonPropertyName("error")] string? Error,
        [property: JsonPropertyName("message")] JsonElement? Message
    );
}
