namespace TelreRex.Client.VirtualTree.ViewCollections;

/// <summary>
/// Makes the row that wraps a value the current one.
/// </summary>
public interface ICurrentManager
{
    void SetCurrent(object obj);
}
