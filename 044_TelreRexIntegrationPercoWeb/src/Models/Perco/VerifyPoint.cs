using System.Text.Json.Serialization;

namespace TelreRex.Integration.PercoWeb.Models.Perco;

/// <summary>
/// Модель тела запроса проверки, получения информации о точке доступа
/// </summary>
/// <param name="Id">Код объекта проверки</param>
/// <param name="Name">Имя объекта проверки</param>
public record VerifyPoint(
    [property:JsonPropertyName("id"  )] uint   Id,
    [property:JsonPropertyName("name")] string Name);
