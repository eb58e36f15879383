namespace TelreRex.Integrations.PercoWeb.Models.Perco;

/// <summary>
/// Ошибка запроса извне
/// </summary>
/// <param name="Error">Сообщение об ошибке</param>
public record RequestError(string Error);
