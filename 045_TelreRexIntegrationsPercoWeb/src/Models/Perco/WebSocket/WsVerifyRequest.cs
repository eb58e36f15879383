using System;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace TelreRex.Integrations.PercoWeb.Models.Perco.WebSocket
{
    /// <summary>
    /// DTO для входящего события верификации через WebSocket (PERCo 5.3.4).
    /// Соответствует структуре "message" в входящем конверте WS.
    /// 
    /// Формат JSON (один событийный запрос):
    /// {
    ///   "event": 4,
    ///   "data": 3,
    ///   "status": "event",
    ///   "Type": 1,
    ///   "PointID": 9344,
    ///   "QueryID": 30223,
    ///   "QueryCode": 12181,
    ///   "OperatorID": 0,
    ///   "UserID": 2,
    ///   "CardNumber": "E:2",
    ///   "identType": 1,
    ///   "date": "30.03.23 15:20",
    ///   "eventType": 1,
    ///   "text": "VERIFY_2",
    ///   "verifyTimeout": 0,
    ///   "isViolation": false,
    ///   "isVideo": 1,
    ///   "isAutoConfirm": 0,
    ///   "CarNumber": "123ABC"
    /// }
    /// </summary>
    public record WsVerifyRequest(
        [property: JsonPropertyName("event")] int Event,
        [property: JsonPropertyName("data")] int Data,
        [property: JsonPropertyName("status")] string Status,
        [property: JsonPropertyName("Type")] int Type,
        [property: JsonPropertyName("PointID")] uint PointID,
        [property: JsonPropertyName("QueryID")] uint QueryID,
        [property: JsonPropertyName("QueryCode")] uint QueryCode,
        [property: JsonPropertyName("OperatorID")] uint? OperatorID,
        [property: JsonPropertyName("UserID")] uint? UserID,
        [property: JsonPropertyName("CardNumber")] string CardNumber,
        [property: JsonPropertyName("identType")] uint? IdentType,
        [property: JsonPropertyName("date")] string Date,
        [property: JsonPropertyName("eventType")] uint EventType,
        [property: JsonPropertyName("text")] string Text,
        [property: JsonPropertyName("verifyTimeout")] uint? VerifyTimeout,
        [property: JsonPropertyName("isViolation")] bool IsViolation,
        [property: JsonPropertyName("isVideo")] uint IsVideo,
        [property: JsonPropertyName("isAutoConfirm")] uint IsAutoConfirm,
        [property: JsonPropertyName("CarNumber")] string CarNumber
    )
    {
        /// <summary>
        /// Проверка, является ли это событием для обработки верификации (должно быть завершено VERIFY).
        /// </summary>
        public bool IsActionable() =>
            Event == 4 &&
            Status == "event" &&
            Type == 1 &&
            UserID > 0 &&
            !IsViolation &&
            Text != null &&
            Text.StartsWith("VERIFY_", StringComparison.Ordinal);
    }
}
