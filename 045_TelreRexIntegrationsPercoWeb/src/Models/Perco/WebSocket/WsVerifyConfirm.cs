using System.Text.Json.Serialization;

namespace TelreRex.Integrations.PercoWeb.Models.Perco.WebSocket
{
    /// <summary>
    /// DTO для выходного конверта verification_CONFIRM (PERCo 5.3.4).
    /// Используется для подтверждения сеанса верификации.
    /// </summary>
    public record WsVerifyConfirm(
        [property: JsonPropertyName("Cmd")] string Cmd,
        [property: JsonPropertyName("TemplateID")] uint TemplateID,
        [property: JsonPropertyName("PointID")] uint PointID,
        [property: JsonPropertyName("QueryID")] uint QueryID,
        [property: JsonPropertyName("QueryCode")] uint QueryCode,
        [property: JsonPropertyName("Identifier")] string Identifier,
        [property: JsonPropertyName("UserID")] uint? UserID,
        [property: JsonPropertyName("isAutoConfirm")] uint IsAutoConfirm
    );
}
