using System.Text.Json.Serialization;

namespace TelreRex.Integrations.PercoWeb.Models.Perco;

/// <summary>
/// Фотография, преобразованная в строку Base64
/// </summary>
/// <param name="Image">Строка Base64</param>
public record PhotoBase64(
    [property:JsonPropertyName("photo")]  string Image);
