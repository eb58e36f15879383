namespace TelreRex.Integrations.PercoWeb.Models.Perco;

/// <summary>
/// Модель результата авторизации
/// </summary>
/// <param name="Token">JWT токен</param>
public record AuthResult(string Token);
