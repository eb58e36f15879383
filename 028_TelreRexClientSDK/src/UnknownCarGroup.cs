namespace TelreRex.Client.SDK;

/// <summary>
/// The filter's item for cars in no group; a search sends it as no group id.
/// </summary>
public class UnknownCarGroup : CarGroupBase
{
    public string Name => "Без группы";
}
