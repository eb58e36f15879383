namespace TelreRex.Client.VirtualTree.ViewCollections;

/// <summary>
/// A cursor over search results that moves both ways.
/// </summary>
public interface ISearchEnumerator
{
    object Current { get; }

    /// <summary>
    /// False when the move runs off either end.
    /// </summary>
    bool Move(FindDirection direction);
}
