namespace TelreRex.Client.SDK;

/// <summary>
/// The filter's item for cars of no known colour; a search sends it as no colour id.
/// </summary>
public class UnknownCarColor : CarColorBase
{
    public string Name => "Неизвестный";
}
