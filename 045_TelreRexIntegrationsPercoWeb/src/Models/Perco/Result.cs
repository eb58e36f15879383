namespace TelreRex.Integrations.PercoWeb.Models.Perco;

/// <summary>
/// Ok is 0, so a default-initialized Result reads as Ok.
/// </summary>
public enum Result
{
    /// <summary>
    /// Запрос авторизован
    /// </summary>
    Ok = 0,
    
    /// <summary>
    /// Запрос НЕ авторизован
    /// </summary>
    Deny = 1,
}
