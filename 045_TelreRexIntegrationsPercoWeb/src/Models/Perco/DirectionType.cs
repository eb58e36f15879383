namespace TelreRex.Integrations.PercoWeb.Models.Perco;

/// <summary>
/// Starts at 1, so an unset value of 0 matches no direction.
/// </summary>
public enum DirectionType
{
    /// <summary>
    /// вход
    /// </summary>
    Entry = 1,
    
    /// <summary>
    /// выход
    /// </summary>
    Exit = 2,
}
