using System.Text.Json.Serialization;

namespace TelreRex.Integration.PercoWeb.Models.Perco;

/// <summary>
///  Тело ответа верификации
/// </summary>
/// <param name="Result">Разрешение запроса</param>
public record VerificationResult(
    [property:JsonPropertyName("result")] Result Result);
