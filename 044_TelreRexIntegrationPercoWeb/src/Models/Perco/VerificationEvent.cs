using System.Text.Json.Serialization;

namespace TelreRex.Integrations.PercoWeb.Models.Perco;

/// <summary>
/// Тело запроса верификации
/// </summary>
/// <param name="Point_id">Код точки доступа</param>
/// <param name="User_id">Код пользователя</param>
/// <param name="Device_id">Код считывателя</param>
/// <param name="Direction">Направление движения доступа</param>
/// <param name="Event_type">Код события</param>
public record VerificationEvent(
    [property:JsonPropertyName("point_id") ] uint          Point_id,
    [property:JsonPropertyName("user_id")  ] uint          User_id,
    [property:JsonPropertyName("device_id")] uint          Device_id,
    [property:JsonPropertyName("direction")] DirectionType Direction,
    [property:JsonPropertyName("event_type")]uint          Event_type);
