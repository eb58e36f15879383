using System.Text.Json.Serialization;

namespace TelreRex.Integrations.PercoWeb.Models.Perco;

/// <summary>
///  Тело ответа верификации
/// </summary>
/// <param name="Result">Разрешение запроса</param>
public record VerificationResult(
    [property:JsonPropertyName("result")] Result Result);
